/*
 * Holds the settings of a bar-shaped flash pattern on top of CoreFlashPattern: an optional lamp
 * count and an optional section, each range-checked in its setter, plus a type and a style. The
 * constructor assigns through the properties, so a bad value throws at construction time. Clone
 * copies both the base and the bar fields into a new instance.
 */
using System;
using Alrano.IO.Enums;
using Alrano.IO.Properties;

namespace Alrano.IO.FlashPattern
{
	public class BarPattern : CoreFlashPattern
    {
        #region Fields

        private int? _lampCount;
        private int? _section;
        private BarPatternType _type;
        private BarPatternStyle _style;

        #endregion

        #region Properties

        public int? LampCount
        {
            get
            {
                return _lampCount;
            }
            set
            {
                if (value == _lampCount) { return; }

                // Null clears the lamp count. A set value must lie in 4..8, so 3 or 9 throws and
                // the old value is kept.
                if (value.HasValue && ((value < 4) || (value > 8)))
                {
                    throw new InvalidOperationException(Strings.InvalidLampCountMessage);
                }

                _lampCount = value;
            }
        }

        public int? Section
        {
            get
            {
                return _section;
            }
            set
            {
                if (value == _section) { return; }

                // Null is allowed. Otherwise the section must be 1..4 inclusive, so 0 or 5 throws
                // InvalidOperationException and nothing is stored.
                if (value.HasValue && ((value < 1) || (value > 4)))
                {
                    throw new InvalidOperationException(Strings.InvalidSectionMessage);
                }

                _section = value;
            }
        }

        public BarPatternType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (value == _type) { return; }

                _type = value;
            }
        }

        public BarPatternStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                if (value == _style) { return; }

                _style = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The default pattern has type None with no section and no lamp count. Both nulls pass the
        /// setters' checks.
        /// </summary>
        public BarPattern() : this(BarPatternType.None, null, null)
        {
        }

        /// <summary>
        /// Values go through the setters, so an out-of-range section or lamp count throws here
        /// rather than being stored.
        /// </summary>
        public BarPattern(BarPatternType type, int? section, int? lampCount)
        {
            Type = type;
            LampCount = lampCount;
            Section = section;
        }

        #endregion

        #region System.ICloneable Implementation

        public override object Clone()
        {
            // RootPatterns is copied into a new list, so adding or removing entries on the clone
            // leaves the source's collection unchanged. The RootPattern items themselves are the
            // same references in both.
            return new BarPattern
            {
                Delay = Delay,
                FirmwareName = FirmwareName,
                Icon = Icon,
                Id = Id,
                Index = Index,
                LampCount = LampCount,
                LoopbackIndex = LoopbackIndex,
                Name = Name,
                Phase = Phase,
                RootPatterns = new System.Collections.ObjectModel.Collection<RootPattern>(new System.Collections.Generic.List<RootPattern>(RootPatterns)),
                Section = Section,
                Type = Type,
                Style = Style
            };
        }

        #endregion
    }
}
