/*
 * Keeps a CAN message as a fixed four-byte ID buffer and a fixed two-byte flag buffer, both sized
 * from CanModuleSettings. SetMessage splits a six-byte message and passes the parts to
 * SetMessageId and SetMessageFlags. Those check the length, pad short input to full size with
 * ByteHelper and copy it into the existing buffers. Message joins the two buffers back into one
 * array.
 */
using System;
using System.Linq;

using Alrano.Utilities.Helpers;
using Alrano.CanModule.Statics;

namespace Alrano.CanModule.Models
{
    public class CanMessage
	{
		#region Properties

		/// <summary>
		/// Builds a new six-byte array on each read, so writing into it leaves the stored ID and
		/// flags unchanged.
		/// </summary>
		public byte[]	Message {
			get	{ return MessageId.Concat(MessageFlags).ToArray(); } }

		public byte[]	MessageId { get; }
		public byte[]	MessageFlags { get; }

		#endregion Properties



		#region Constructors

		public CanMessage()
		{
			MessageId = new byte[CanModuleSettings.MessageIdSize];
			MessageFlags = new byte[CanModuleSettings.MessageFlagSize];
		}

		#endregion Constructors



		#region Methods		

		public void SetMessage(byte[] message)
		{
			if (message == null)
				throw new ArgumentNullException("message");

			if (message.Length != CanModuleSettings.MessageSize)
				throw new ArgumentOutOfRangeException("message");

			SetMessageId(message.Take(CanModuleSettings.MessageIdSize).ToArray());
			SetMessageFlags(message.Skip(CanModuleSettings.MessageIdSize).Take(CanModuleSettings.MessageFlagSize).ToArray());
		}

		public void SetMessageId(byte[] messageId)
		{
			if (messageId == null)
				throw new ArgumentNullException("messageId");

			if (messageId.Length < 1 || CanModuleSettings.MessageIdSize < messageId.Length)
				throw new ArgumentOutOfRangeException("messageId");

			if (messageId.Length < CanModuleSettings.MessageIdSize)
				messageId = ByteHelper.ResizeAndPad(messageId, CanModuleSettings.MessageIdSize, ByteHelper.PadRight);

			// Copies into the array made by the constructor, so MessageId keeps the same
			// reference. For example, a 2-byte ID is first padded to 4 bytes and then copied.
			Array.Copy(messageId, MessageId, CanModuleSettings.MessageIdSize);
		}

		public void SetMessageFlags(byte[] messageFlags)
		{
			if (messageFlags == null)
				throw new ArgumentNullException("messageFlags");

			if (messageFlags.Length < 1 || CanModuleSettings.MessageFlagSize < messageFlags.Length)
				throw new ArgumentOutOfRangeException("messageFlags");

			if (messageFlags.Length < CanModuleSettings.MessageFlagSize)
				messageFlags = ByteHelper.ResizeAndPad(messageFlags, CanModuleSettings.MessageFlagSize, ByteHelper.PadRight);

			Array.Copy(messageFlags, MessageFlags, CanModuleSettings.MessageFlagSize);
		}

		#endregion Methods
	}
}
