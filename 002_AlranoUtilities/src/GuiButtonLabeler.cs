/*
 * Keeps one fixed static table that pairs a byte identifier with a tag string, and answers lookups
 * against it in both directions. InitializeButtonLabels builds the table once, when the type is
 * first used, and stores it in the private static collection. Both retrieval methods read that
 * same shared collection and scan it linearly. RetrieveGuiButtonId maps a tag to its byte, and
 * RetrieveGuiButtonTagName maps a byte back to its tag. A miss, or more than one match, gives back
 * 255 or an empty string instead of throwing, so callers must check for those values.
 */
namespace Alrano.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>Logic pertaining to the <see cref="GuiButtonLabeler"/> class interface lives here.</summary>
    public class GuiButtonLabeler
    {
        #region Member Variables

        /// <summary>The button labels.</summary>
        private static ObservableCollection<GuiButtonLabeler> buttonLabels = InitializeButtonLabels();

        #endregion

        #region Properties

        /// <summary>Gets or sets the textblock identifier.</summary>
        public byte Id { get; set; }

        /// <summary>Gets or sets the textblock tag name.</summary>
        public string TagName { get; set; }

        #endregion

        /// <summary>
        /// Builds the table that initializes the static field. It runs during type initialization,
        /// before either retrieval method can run, so a lookup never sees a partly filled table. An
        /// exception thrown here would surface as a TypeInitializationException the first time the
        /// class is used. Each entry is created with an object initializer through the public
        /// setters, so a GuiButtonLabeler is just an Id/TagName pair with no behavior of its own.
        /// </summary>
        private static ObservableCollection<GuiButtonLabeler> InitializeButtonLabels()
        {
            // Ids run one after another from 0 to 234 and then jump to 254, which gives 236
            // entries; 235 through 253 and 255 have no entry. Because no entry uses 255, the 255
            // that RetrieveGuiButtonId returns on a miss can't be mistaken for a real match. Tags
            // must be matched exactly: several, such as "LOW\nPOWER", hold an embedded newline,
            // and the last entry's tag is a single space, not an empty string. An entry's position
            // in the list doesn't matter, because the lookups search by the Id property; entry 254
            // sits at index 235.
            return new ObservableCollection<GuiButtonLabeler>
                {
                    new GuiButtonLabeler { Id = 0, TagName = "STBYTEXT_IMG" },
                    new GuiButtonLabeler { Id = 1, TagName = "RADTEXT_IMG" },
                    new GuiButtonLabeler { Id = 2, TagName = "HFTEXT_IMG" },
                    new GuiButtonLabeler { Id = 3, TagName = "WAILTEXT_IMG" },
                    new GuiButtonLabeler { Id = 4, TagName = "YELPTEXT_IMG" },
                    new GuiButtonLabeler { Id = 5, TagName = "PIERTEXT_IMG" },
                    new GuiButtonLabeler { Id = 6, TagName = "MANTEXT_IMG" },
                    new GuiButtonLabeler { Id = 7, TagName = "HORNTEXT_IMG" },
                    new GuiButtonLabeler { Id = 8, TagName = "AUX" },
                    new GuiButtonLabeler { Id = 9, TagName = "AUX 3" },
                    new GuiButtonLabeler { Id = 10, TagName = "STBY_IMG" },
                    new GuiButtonLabeler { Id = 11, TagName = "RAD_IMG" },
                    new GuiButtonLabeler { Id = 12, TagName = "HF_IMG" },
                    new GuiButtonLabeler { Id = 13, TagName = "WAIL_IMG" },
                    new GuiButtonLabeler { Id = 14, TagName = "YELP_IMG" },
                    new GuiButtonLabeler { Id = 15, TagName = "PIER_IMG" },
                    new GuiButtonLabeler { Id = 16, TagName = "MAN_IMG" },
                    new GuiButtonLabeler { Id = 17, TagName = "HORN_IMG" },
                    new GuiButtonLabeler { Id = 18, TagName = "AUX 4" },
                    new GuiButtonLabeler { Id = 19, TagName = "AUX 5" },
                    new GuiButtonLabeler { Id = 20, TagName = "TA_IMG" },
                    new GuiButtonLabeler { Id = 21, TagName = "TAFLASH_IMG" },
                    new GuiButtonLabeler { Id = 22, TagName = "AUX 1" },
                    new GuiButtonLabeler { Id = 23, TagName = "AUX 2" },
                    new GuiButtonLabeler { Id = 24, TagName = "LOW\nPOWER" },
                    new GuiButtonLabeler { Id = 25, TagName = "AUX 6" },
                    new GuiButtonLabeler { Id = 26, TagName = "AUX 7" },
                    new GuiButtonLabeler { Id = 27, TagName = "1" },
                    new GuiButtonLabeler { Id = 28, TagName = "2" },
                    new GuiButtonLabeler { Id = 29, TagName = "3" },
                    new GuiButtonLabeler { Id = 30, TagName = "4" },
                    new GuiButtonLabeler { Id = 31, TagName = "5" },
                    new GuiButtonLabeler { Id = 32, TagName = "6" },
                    new GuiButtonLabeler { Id = 33, TagName = "7" },
                    new GuiButtonLabeler { Id = 34, TagName = "8" },
                    new GuiButtonLabeler { Id = 35, TagName = "360\nDEG" },
                    new GuiButtonLabeler { Id = 36, TagName = "AIR\nHORN" },
                    new GuiButtonLabeler { Id = 37, TagName = "AMBER" },
                    new GuiButtonLabeler { Id = 38, TagName = "ALARM" },
                    new GuiButtonLabeler { Id = 39, TagName = "ALARM\nCUT" },
                    new GuiButtonLabeler { Id = 40, TagName = "ALL" },
                    new GuiButtonLabeler { Id = 41, TagName = "ALLEY" },
                    new GuiButtonLabeler { Id = 42, TagName = "ALLEY\nFLASH" },
                    new GuiButtonLabeler { Id = 43, TagName = "ANTI\nTHEFT" },
                    new GuiButtonLabeler { Id = 44, TagName = "ARROW\nDIR" },
                    new GuiButtonLabeler { Id = 45, TagName = "ARROW\nFLASH" },
                    new GuiButtonLabeler { Id = 46, TagName = "AUTO\nSTART" },
                    new GuiButtonLabeler { Id = 47, TagName = "BATT" },
                    new GuiButtonLabeler { Id = 48, TagName = "BATT\n1" },
                    new GuiButtonLabeler { Id = 49, TagName = "BATT\n2" },
                    new GuiButtonLabeler { Id = 50, TagName = "BEACON" },
                    new GuiButtonLabeler { Id = 51, TagName = "BED" },
                    new GuiButtonLabeler { Id = 52, TagName = "BELL" },
                    new GuiButtonLabeler { Id = 53, TagName = "BLACK\nOUT" },
                    new GuiButtonLabeler { Id = 54, TagName = "BLOCK" },
                    new GuiButtonLabeler { Id = 55, TagName = "BLUE" },
                    new GuiButtonLabeler { Id = 56, TagName = "CAB" },
                    new GuiButtonLabeler { Id = 57, TagName = "CENTER" },
                    new GuiButtonLabeler { Id = 58, TagName = "CLEAR" },
                    new GuiButtonLabeler { Id = 59, TagName = "CODE\n1" },
                    new GuiButtonLabeler { Id = 60, TagName = "CODE\n2" },
                    new GuiButtonLabeler { Id = 61, TagName = "CODE\n3" },
                    new GuiButtonLabeler { Id = 62, TagName = "CODE\nBLUE" },
                    new GuiButtonLabeler { Id = 63, TagName = "CODE\nRED" },
                    new GuiButtonLabeler { Id = 64, TagName = "CODE\nYELLOW" },
                    new GuiButtonLabeler { Id = 65, TagName = "COMPT" },
                    new GuiButtonLabeler { Id = 66, TagName = "COM-\nPUTER" },
                    new GuiButtonLabeler { Id = 67, TagName = "CORNER" },
                    new GuiButtonLabeler { Id = 68, TagName = "CRUISE" },
                    new GuiButtonLabeler { Id = 69, TagName = "DASH" },
                    new GuiButtonLabeler { Id = 70, TagName = "DECK" },
                    new GuiButtonLabeler { Id = 71, TagName = "DOME" },
                    new GuiButtonLabeler { Id = 72, TagName = "DOOR\nLOCK" },
                    new GuiButtonLabeler { Id = 73, TagName = "DRL\nCUT" },
                    new GuiButtonLabeler { Id = 74, TagName = "EMERG" },
                    new GuiButtonLabeler { Id = 75, TagName = "EXT" },
                    new GuiButtonLabeler { Id = 76, TagName = "FAIL\nSAFE" },
                    new GuiButtonLabeler { Id = 77, TagName = "FAN" },
                    new GuiButtonLabeler { Id = 78, TagName = "FLASH" },
                    new GuiButtonLabeler { Id = 79, TagName = "FLOOR" },
                    new GuiButtonLabeler { Id = 80, TagName = "FOG" },
                    new GuiButtonLabeler { Id = 81, TagName = "FRONT" },
                    new GuiButtonLabeler { Id = 82, TagName = "FRONT\nCUT" },
                    new GuiButtonLabeler { Id = 83, TagName = "FRONT\nFLASH" },
                    new GuiButtonLabeler { Id = 84, TagName = "FRONT\nLED" },
                    new GuiButtonLabeler { Id = 85, TagName = "FRONT\nLTBAR" },
                    new GuiButtonLabeler { Id = 86, TagName = "FRONT\nSCENE" },
                    new GuiButtonLabeler { Id = 87, TagName = "FRONT\nSTROBE" },
                    new GuiButtonLabeler { Id = 88, TagName = "FR/RR\nFLASH" },
                    new GuiButtonLabeler { Id = 89, TagName = "GEN" },
                    new GuiButtonLabeler { Id = 90, TagName = "GPS" },
                    new GuiButtonLabeler { Id = 91, TagName = "GREEN" },
                    new GuiButtonLabeler { Id = 92, TagName = "GRILLE" },
                    new GuiButtonLabeler { Id = 93, TagName = "GRILLE\nFLASH" },
                    new GuiButtonLabeler { Id = 94, TagName = "GRILLE\nLED" },
                    new GuiButtonLabeler { Id = 95, TagName = "GRILLE\nSTROBE" },
                    new GuiButtonLabeler { Id = 96, TagName = "GUN\nLOCK" },
                    new GuiButtonLabeler { Id = 97, TagName = "HANDS\nFREE" },
                    new GuiButtonLabeler { Id = 98, TagName = "HDLT\nFLASH" },
                    new GuiButtonLabeler { Id = 99, TagName = "HDLT\nSTROBE" },
                    new GuiButtonLabeler { Id = 100, TagName = "HIDE\nAWAY" },
                    new GuiButtonLabeler { Id = 101, TagName = "HIGH" },
                    new GuiButtonLabeler { Id = 102, TagName = "HI/LO" },
                    new GuiButtonLabeler { Id = 103, TagName = "HIGH\nIDLE" },
                    new GuiButtonLabeler { Id = 104, TagName = "HF" },
                    new GuiButtonLabeler { Id = 105, TagName = "HOOD" },
                    new GuiButtonLabeler { Id = 106, TagName = "HORN" },
                    new GuiButtonLabeler { Id = 107, TagName = "HORN\nSIREN" },
                    new GuiButtonLabeler { Id = 108, TagName = "IN\nBOARD" },
                    new GuiButtonLabeler { Id = 109, TagName = "INT" },
                    new GuiButtonLabeler { Id = 110, TagName = "INTER\nSECT" },
                    new GuiButtonLabeler { Id = 111, TagName = "INVERT" },
                    new GuiButtonLabeler { Id = 112, TagName = "LED" },
                    new GuiButtonLabeler { Id = 113, TagName = "LEFT" },
                    new GuiButtonLabeler { Id = 114, TagName = "LEFT\nALLEY" },
                    new GuiButtonLabeler { Id = 115, TagName = "LEFT\nSCENE" },
                    new GuiButtonLabeler { Id = 116, TagName = "LIGHT\nBAR" },
                    new GuiButtonLabeler { Id = 117, TagName = "LOCK" },
                    new GuiButtonLabeler { Id = 118, TagName = "LOW" },
                    new GuiButtonLabeler { Id = 119, TagName = "MAN" },
                    new GuiButtonLabeler { Id = 120, TagName = "MAP\nLIGHT" },
                    new GuiButtonLabeler { Id = 121, TagName = "MASTER" },
                    new GuiButtonLabeler { Id = 122, TagName = "MASTER\nCUT" },
                    new GuiButtonLabeler { Id = 123, TagName = "MASTER\nEMERG" },
                    new GuiButtonLabeler { Id = 124, TagName = "MODULE" },
                    new GuiButtonLabeler { Id = 125, TagName = "MOM\nSIREN" },
                    new GuiButtonLabeler { Id = 126, TagName = "OFF" },
                    new GuiButtonLabeler { Id = 127, TagName = "ON" },
                    new GuiButtonLabeler { Id = 128, TagName = "OPTI-\nCOM" },
                    new GuiButtonLabeler { Id = 129, TagName = "OUT\nBOARD" },
                    new GuiButtonLabeler { Id = 130, TagName = "OVER\nRIDE" },
                    new GuiButtonLabeler { Id = 131, TagName = "PA" },
                    new GuiButtonLabeler { Id = 132, TagName = "PATT" },
                    new GuiButtonLabeler { Id = 133, TagName = "PIER" },
                    new GuiButtonLabeler { Id = 134, TagName = "PLOW" },
                    new GuiButtonLabeler { Id = 135, TagName = "POWER" },
                    new GuiButtonLabeler { Id = 136, TagName = "PRE-\nEMPT" },
                    new GuiButtonLabeler { Id = 137, TagName = "PRI" },
                    new GuiButtonLabeler { Id = 138, TagName = "PRI\nSEC" },
                    new GuiButtonLabeler { Id = 139, TagName = "PURSUIT" },
                    new GuiButtonLabeler { Id = 140, TagName = "RAD" },
                    new GuiButtonLabeler { Id = 141, TagName = "RED" },
                    new GuiButtonLabeler { Id = 142, TagName = "RADAR" },
                    new GuiButtonLabeler { Id = 143, TagName = "REAR" },
                    new GuiButtonLabeler { Id = 144, TagName = "REAR\nCUT" },
                    new GuiButtonLabeler { Id = 145, TagName = "REAR\nFLASH" },
                    new GuiButtonLabeler { Id = 146, TagName = "REAR\nLED" },
                    new GuiButtonLabeler { Id = 147, TagName = "REAR\nLTBAR" },
                    new GuiButtonLabeler { Id = 148, TagName = "REAR\nSCENE" },
                    new GuiButtonLabeler { Id = 149, TagName = "REAR\nSTROBE" },
                    new GuiButtonLabeler { Id = 150, TagName = "RECORD" },
                    new GuiButtonLabeler { Id = 151, TagName = "RIGHT" },
                    new GuiButtonLabeler { Id = 152, TagName = "RIGHT\nALLEY" },
                    new GuiButtonLabeler { Id = 153, TagName = "RIGHT\nSCENE" },
                    new GuiButtonLabeler { Id = 154, TagName = "SANDER" },
                    new GuiButtonLabeler { Id = 155, TagName = "SCAN" },
                    new GuiButtonLabeler { Id = 156, TagName = "SCENE" },
                    new GuiButtonLabeler { Id = 157, TagName = "SEC" },
                    new GuiButtonLabeler { Id = 158, TagName = "SEQ" },
                    new GuiButtonLabeler { Id = 159, TagName = "SIDE" },
                    new GuiButtonLabeler { Id = 160, TagName = "SIDE\nFLASH" },
                    new GuiButtonLabeler { Id = 161, TagName = "SIDE\nLED" },
                    new GuiButtonLabeler { Id = 162, TagName = "SIDE\nSTROBE" },
                    new GuiButtonLabeler { Id = 163, TagName = "SIGN" },
                    new GuiButtonLabeler { Id = 164, TagName = "SPOT" },
                    new GuiButtonLabeler { Id = 165, TagName = "STAND\nBY" },
                    new GuiButtonLabeler { Id = 166, TagName = "STEADY\nRED" },
                    new GuiButtonLabeler { Id = 167, TagName = "STEP" },
                    new GuiButtonLabeler { Id = 168, TagName = "STROBE" },
                    new GuiButtonLabeler { Id = 169, TagName = "STROBE\nLOW" },
                    new GuiButtonLabeler { Id = 170, TagName = "SIREN" },
                    new GuiButtonLabeler { Id = 171, TagName = "SIREN\nBRAKE" },
                    new GuiButtonLabeler { Id = 172, TagName = "TAIL\nCUT" },
                    new GuiButtonLabeler { Id = 173, TagName = "TAIL\nFLASH" },
                    new GuiButtonLabeler { Id = 174, TagName = "TAIL\nSTROBE" },
                    new GuiButtonLabeler { Id = 175, TagName = "TAKE\nDOWN" },
                    new GuiButtonLabeler { Id = 176, TagName = "TRUNK" },
                    new GuiButtonLabeler { Id = 177, TagName = "TD\nFLASH" },
                    new GuiButtonLabeler { Id = 178, TagName = "T3" },
                    new GuiButtonLabeler { Id = 179, TagName = "TWO\nTONE" },
                    new GuiButtonLabeler { Id = 180, TagName = "TRI\nTONE" },
                    new GuiButtonLabeler { Id = 181, TagName = "UN-\nLOCK" },
                    new GuiButtonLabeler { Id = 182, TagName = "VIDEO" },
                    new GuiButtonLabeler { Id = 183, TagName = "VOL.\nUP" },
                    new GuiButtonLabeler { Id = 184, TagName = "VOL.\nDOWN" },
                    new GuiButtonLabeler { Id = 185, TagName = "WAIL" },
                    new GuiButtonLabeler { Id = 186, TagName = "WHITE" },
                    new GuiButtonLabeler { Id = 187, TagName = "WHITE\nCUT" },
                    new GuiButtonLabeler { Id = 188, TagName = "WIG\nWAG" },
                    new GuiButtonLabeler { Id = 189, TagName = "WING" },
                    new GuiButtonLabeler { Id = 190, TagName = "WORK" },
                    new GuiButtonLabeler { Id = 191, TagName = "YELLOW" },
                    new GuiButtonLabeler { Id = 192, TagName = "YELP" },
                    new GuiButtonLabeler { Id = 193, TagName = "ASTERISK_IMG" },
                    new GuiButtonLabeler { Id = 194, TagName = "NOBATT_IMG" },
                    new GuiButtonLabeler { Id = 195, TagName = "BATT_IMG" },
                    new GuiButtonLabeler { Id = 196, TagName = "LOCK_IMG" },
                    new GuiButtonLabeler { Id = 197, TagName = "UNLOCK_IMG" },
                    new GuiButtonLabeler { Id = 198, TagName = "BELL_IMG" },
                    new GuiButtonLabeler { Id = 199, TagName = "NOHEADLIGHTS_IMG" },
                    new GuiButtonLabeler { Id = 200, TagName = "PHASE_IMG" },
                    new GuiButtonLabeler { Id = 201, TagName = "WARNING_IMG" },
                    new GuiButtonLabeler { Id = 202, TagName = "SPEAKER_IMG" },
                    new GuiButtonLabeler { Id = 203, TagName = "HANDHELD_IMG" },
                    new GuiButtonLabeler { Id = 204, TagName = "BEACON_IMG" },
                    new GuiButtonLabeler { Id = 205, TagName = "R_IMG" },
                    new GuiButtonLabeler { Id = 206, TagName = "P_IMG" },
                    new GuiButtonLabeler { Id = 207, TagName = "CEILINGLIGHT_IMG" },
                    new GuiButtonLabeler { Id = 208, TagName = "HEADLIGHTRIGHT_IMG" },
                    new GuiButtonLabeler { Id = 209, TagName = "HEADLIGHTLEFT_IMG" },
                    new GuiButtonLabeler { Id = 210, TagName = "HEADLIGHTUP_IMG" },
                    new GuiButtonLabeler { Id = 211, TagName = "HEADLIGHTDOWN_IMG" },
                    new GuiButtonLabeler { Id = 212, TagName = "HEADLIGHTLOWERLEFT_IMG" },
                    new GuiButtonLabeler { Id = 213, TagName = "HEADLIGHTDOUBLEUP_IMG" },
                    new GuiButtonLabeler { Id = 214, TagName = "HEADLIGHTDOUBLEDOWN_IMG" },
                    new GuiButtonLabeler { Id = 215, TagName = "HEADLIGHTDOWNLEFT_IMG" },
                    new GuiButtonLabeler { Id = 216, TagName = "HEADLIGHTLEFTRIGHT_IMG" },
                    new GuiButtonLabeler { Id = 217, TagName = "TA2_IMG" },
                    new GuiButtonLabeler { Id = 218, TagName = "ARROWLEFT_IMG" },
                    new GuiButtonLabeler { Id = 219, TagName = "ARROWRIGHT_IMG" },
                    new GuiButtonLabeler { Id = 220, TagName = "ARROWUP_IMG" },
                    new GuiButtonLabeler { Id = 221, TagName = "ARROWDOWN_IMG" },
                    new GuiButtonLabeler { Id = 222, TagName = "VOLUMEUPTEXT_IMG" },
                    new GuiButtonLabeler { Id = 223, TagName = "VOLUMEDOWNTEXT_IMG" },
                    new GuiButtonLabeler { Id = 224, TagName = "VOLUMEUPBARSTEXT_IMG" },
                    new GuiButtonLabeler { Id = 225, TagName = "VOLUMEDOWNBARSTEXT_IMG" },
                    new GuiButtonLabeler { Id = 226, TagName = "NOHEADLIGHTRIGHT_IMG" },
                    new GuiButtonLabeler { Id = 227, TagName = "TWOTONETEXT_IMG" },
                    new GuiButtonLabeler { Id = 228, TagName = "TRITONETEXT_IMG" },
                    new GuiButtonLabeler { Id = 229, TagName = "VIDEOTEXT_IMG" },
                    new GuiButtonLabeler { Id = 230, TagName = "HOODTEXT_IMG" },
                    new GuiButtonLabeler { Id = 231, TagName = "TRUNKTEXT_IMG" },
                    new GuiButtonLabeler { Id = 232, TagName = "FANTEXT_IMG" },
                    new GuiButtonLabeler { Id = 233, TagName = "LOCKTEXT_IMG" },
                    new GuiButtonLabeler { Id = 234, TagName = "UNLOCKTEXT_IMG" },
                    new GuiButtonLabeler { Id = 254, TagName = " " }
            };
        }

        #region Methods

        /// <summary>Retrieves the textblock identifier specified by the given string.</summary>
        /// <param name="tagName">The name of the ui textblock tag.</param>
        /// <returns>Identifier of the ui textblock.</returns>
        public static byte RetrieveGuiButtonId(string tagName)
        {
            // The filter is deferred, so nothing is compared until Count() runs on the next line.
            // String == is an ordinal, case-sensitive comparison. So "stby_img", or "LOW POWER"
            // with a space in place of the newline, finds nothing, while "LOW\nPOWER" finds Id 24.
            // A null tagName matches no entry, since every TagName in the table is a non-null
            // literal, and it ends in 255 rather than an exception.
            IEnumerable<GuiButtonLabeler> buttonIds = buttonLabels.Where(id => id.TagName == tagName);

            // Count() walks the whole collection. When the count is exactly 1, ElementAt(0) runs
            // the filter again up to the first match, so a hit costs two scans. Zero matches and
            // duplicate matches both yield 255, so if two entries ever shared a tag, neither would
            // be returned. Examples: "HORN" matches only Id 106 and returns 106; "HORN_IMG"
            // returns 17; "SIREN" returns 170; "BOGUS" returns 255.
            return buttonIds.Count() != 1 ? (byte)255 : buttonIds.ElementAt(0).Id;
        }

        /// <summary>Retrieves the tag name specified by the given integer.</summary>
        /// <param name="id">The id of the gui button.</param>
        /// <returns>Tag name of the ui button.</returns>
        public static string RetrieveGuiButtonTagName(byte id)
        {
            // Runs the same deferred linear search as RetrieveGuiButtonId, but keyed on the byte.
            // Every byte value from 0 to 255 is a legal argument, but only the values present in
            // the table can match.
            IEnumerable<GuiButtonLabeler> tagNames = buttonLabels.Where(tag => tag.Id == id);

            // Zero or several matches give string.Empty, never null. Examples: 24 returns
            // "LOW\nPOWER" with its newline intact, 254 returns " ", and 240 or 255 return an
            // empty string. Passing the 255 miss result of RetrieveGuiButtonId into this method
            // therefore yields an empty string. A tag that matches exactly one entry comes back
            // unchanged after passing through both methods.
            return tagNames.Count() != 1 ? string.Empty : tagNames.ElementAt(0).TagName;
        }

        #endregion
    }
}
