/*
 * Keeps the simulator positions of 56 outputs, a traffic advisor and a lightbar as static state,
 * and converts them to and from a flat byte list. Each point takes four bytes: two for X, then two
 * for Y. 58 points take 232 bytes, which is BuildSize. Writing goes through the output points in
 * collection order, then the traffic advisor, then the lightbar, and reading consumes bytes in
 * that same order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Alrano.Infrastructure
{
    public class SimulatorItemsPositions
    {
		#region Constants 

        private const int BUILD_SIZE = 232;
        private const int NUMBER_OF_OUTPUTS = 56;

		#endregion

		#region Instance Field

        private static SimulatorItemsPositions _instance = null;

		#endregion

        #region Properties

		public static int BuildSize
		{
			get { return BUILD_SIZE; }
		}

		public static SimulatorItemsPositions Instance
		{
			get 
			{
				if (_instance == null)
				{
					_instance = new SimulatorItemsPositions();
				}
				return _instance;
			}
		}

		public static Point LightbarPosition { get; set; }

		public static ObservableCollection<Point> OutputPositions { get; set; }

		public static Point TrafficAdvisorPosition { get; set; }

        #endregion

		#region Public Methods

        /// <summary>
        /// Keeps the first two bytes BitConverter gives for each coordinate, which on little-endian
        /// hardware are the low 16 bits. X = 300 (0x012C) becomes 2C 01. Coordinates round-trip
        /// only within 0 to 65535; other values lose their upper bytes.
        /// </summary>
        private static List<byte> GetBytesFromPoint(Point point)
        {
            var theBytes = new List<byte>();
            var outBytes = new List<byte>();

            theBytes = new List<byte>(BitConverter.GetBytes(point.X));
            theBytes.RemoveRange(2, 2);
            outBytes.AddRange(theBytes.ToArray());
            theBytes = new List<byte>(BitConverter.GetBytes(point.Y));
            theBytes.RemoveRange(2, 2);
            outBytes.AddRange(theBytes.ToArray());

            return outBytes;
        }

        /// <summary>
        /// Pads each two-byte pair with zeros to rebuild a 32-bit coordinate. It then removes the
        /// four bytes it read from the front of the caller's list, so repeated calls walk through
        /// it. Fewer than four bytes makes GetRange throw.
        /// </summary>
        private static Point GetPointFromBytes(List<byte> positionBytes)
        {
            var theBytes = positionBytes.GetRange(0, 2);
            theBytes.Add((byte)0);
            theBytes.Add((byte)0);

            var x = BitConverter.ToInt32(theBytes.ToArray(), 0);

            theBytes = positionBytes.GetRange(2, 2);
            theBytes.Add((byte)0);
            theBytes.Add((byte)0);
            var y = BitConverter.ToInt32(theBytes.ToArray(), 0);

            positionBytes.RemoveRange(0, 4);

            return new Point(x, y);
        }

        /// <summary>
        /// OutputPositions must be set first; a null collection fails in the foreach.
        /// </summary>
        public static List<byte> GetSimulatorItemsPositionsBytes()
        {
            var bytes = new List<byte>(BuildSize);

            foreach (var point in OutputPositions)
            {
                bytes.AddRange(GetBytesFromPoint(point));
            }

            bytes.AddRange(GetBytesFromPoint(TrafficAdvisorPosition));
            bytes.AddRange(GetBytesFromPoint(LightbarPosition));

            return bytes;
        }

        /// <summary>
        /// Resets every point to (0,0) from an all-zero buffer of BuildSize bytes, creating the
        /// output collection if it doesn't exist yet.
        /// </summary>
        public static void UpdateSimulatorPositionsFromFileOpen()
        {
            var positions = new List<byte>();
            for (var i = 0; i < BuildSize; i++)
            {
                positions.Add(0);
            }

            UpdateSimulatorPositionsFromFileOpen(positions);
        }

		/// <summary>
		/// Consumes 232 bytes from the front of the caller's list, so the list must hold at least
		/// that many. Points are replaced in place through the indexer, which raises Replace
		/// notifications on an existing collection.
		/// </summary>
		public static void UpdateSimulatorPositionsFromFileOpen(List<byte> positions)
		{
			if (OutputPositions == null)
			{
				// Seeds 56 default points so the indexer assignments below have slots to fill.
				OutputPositions = new ObservableCollection<Point>(new Point[NUMBER_OF_OUTPUTS]);
			}

			for (var i = 0; i < NUMBER_OF_OUTPUTS; ++i)
			{
                OutputPositions[i] = GetPointFromBytes(positions);
			}

            TrafficAdvisorPosition = GetPointFromBytes(positions);
            LightbarPosition = GetPointFromBytes(positions);
		}
		#endregion
    }
}
