using System.Collections.Generic;
using System.Linq;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Output;

namespace Alrano.IO.Instructions {
  /// <summary>
  /// Provides helper methods for Bar Pattern Instructions.
  /// </summary>
  public static class BarPatternInstructionHelper {

    /// <summary>
    /// Gets the phase.
    /// </summary>
    /// <param name="lightheadBytes">light head bytes to iterate through to find the phase.</param>
    /// <param name="bitmap">The bitmap.</param>
    /// <returns>phase enum</returns>
    public static Phase GetPhase(List<byte> lightheadBytes, byte bitmap) {
      List<byte> firstPhaseExtras = new List<byte>();
      List<byte> lastPhaseExtras = new List<byte>();

      //Handles Arrow Style
      var filteredHead = lightheadBytes.ToList();
      // Trims one entry from each end per pass until at most 8 remain. For example, 10 entries
      // lose the two ends and leave 8, while 11 entries go to 9 and then to 7. RemoveAll drops
      // every copy of a trimmed value, not just the end ones.
      if (filteredHead.Count > 8) {
        while (filteredHead.Count > 8) {
          firstPhaseExtras.Add(filteredHead.First());
          lastPhaseExtras.Add(filteredHead.Last());
          filteredHead.RemoveAll((match) => firstPhaseExtras.Contains(match) || lastPhaseExtras.Contains(match));
        }
      }
      // Entries trimmed from the front share the first phase, and entries trimmed from the back
      // share the last phase.
      if (firstPhaseExtras.Contains(bitmap)) {
        return Phase.Zero;
      }
      if (lastPhaseExtras.Contains(bitmap)) {
        return Phase.ThreeFifteen;
      }

      // Takes the Phase value at position index + 1 in Enum.GetValues, which sorts by underlying
      // value. A bitmap not in the list gives index -1 and so the first value.
      return System.Enum.GetValues(typeof(Phase)).Cast<Phase>().Distinct().ElementAt(filteredHead.IndexOf(bitmap) + 1);
    }

    /// <summary>
    /// Gets the quadrant.
    /// </summary>
    /// <param name="selectedBarPattern">flash pattern</param>
    /// <param name="lightheadBytes">lighthead byte collection for tagert bitmap</param>
    /// <param name="bitmap">The bitmap.</param>
    /// <param name="patternStyle">The pattern style.</param>
    /// <returns>Int defining which quadrant target bitmap is in</returns>
    public static int GetQuadrant(BarPattern selectedBarPattern, List<byte> lightheadBytes, byte bitmap, BarPatternStyle patternStyle) {
      // This is -1 when the bitmap is absent, which lands in quadrant 1 in most branches below.
      var index = lightheadBytes.IndexOf(bitmap);
      // If its a duo-upper or duo-lower return appropriate quadrant from masterbar
      if (!selectedBarPattern.LampCount.HasValue && selectedBarPattern.Style != BarPatternStyle.Universal) {
        if (index < lightheadBytes.Count() / 2) {
          if (patternStyle == BarPatternStyle.LowerPattern || patternStyle == BarPatternStyle.Universal) {
            return 1;
          }

          return 4;
        } else {
          if (patternStyle == BarPatternStyle.LowerPattern || patternStyle == BarPatternStyle.Universal) {
            return 2;
          }

          return 3;
        }
      }

      // Fixed split per lamp count, by zero-based index. 12: 0-2, 3-5, 6-8, 9-11. 10: 0-2, 3-4,
      // 5-6, 7-9. 9: 0-2, 3-4, 5, 6-8. 8: two each. 7: 0-1, 2-3, 4, 5-6. 6: 0-1, 2, 3, 4-5. 5: 0,
      // 1-2, 3, 4. Any other count gives 1.
      switch (lightheadBytes.Count()) {
        case 12:
          if (index < 9) {
            if (index < 6) {
              if (index < 3) {
                return 1;
              } else {
                return 2;
              }
            } else {
              return 3;
            }
          } else {
            return 4;
          }
        case 10:
          if (index < 7) {
            if (index < 5) {
              if (index < 3) {
                return 1;
              } else {
                return 2;
              }
            } else {
              return 3;
            }
          } else {
            return 4;
          }
        case 9:
          if (index < 6) {
            if (index == 5) {
              return 3;
            }

            if (index < 3) {
              return 1;
            } else {
              return 2;
            }
          }

          return 4;

        case 8:
          if (index < 6) {
            if (index < 4) {
              if (index < 2) {
                return 1;
              } else {
                return 2;
              }
            } else {
              return 3;
            }
          } else {
            return 4;
          }
        case 7:
          if (index < 5) {
            if (index == 4) {
              return 3;
            }

            if (index < 2) {
              return 1;
            } else {
              return 2;
            }
          }

          return 4;
        case 6:
          if (index < 4) {
            if (index == 3) {
              return 3;
            }

            if (index == 2) {
              return 2;
            }

            return 1;
          }

          return 4;
        case 5:
          if (index == 4) {
            return 4;
          }

          if (index == 3) {
            return 3;
          }

          if (index < 1) {
            return 1;
          } else {
            return 2;
          }
        case 4:
          // With four lamps each index is its own quadrant. An absent bitmap (-1) gives 0.
          return index + 1;
        default:
          return 1;
      }
    }

    /// <summary>
    /// Returns Pattern that corresponds to the passed in quadrant.
    /// </summary>
    /// <param name="selectedBarPattern">BarPattern to derive value from.</param>
    /// <param name="patternStyle">The pattern style.</param>
    /// <param name="lightheadBytes">light head bytes to iterate through to find the phase.</param>
    /// <param name="bitmap">The bitmap.</param>
    /// <returns>Barpattern from pattern name and target quadrant, NULL otherwise.</returns>
    public static BarPattern GetQuadrantPattern(BarPattern selectedBarPattern, BarPatternStyle patternStyle, List<byte> lightheadBytes, byte bitmap) {
      BarPattern quadrantPattern = null;

      int quadrant = GetQuadrant(selectedBarPattern, lightheadBytes, bitmap, patternStyle);
      // A single-lamp pattern is matched by the bitmap's position and by style. All others are
      // matched by quadrant only. Either lookup yields null when no pattern matches.
      if (selectedBarPattern.LampCount == 1) {
        // for custom flash patterns get the appropriate quadrant by getting the index of the passed in bitmap and add 1
        int index = GetPatternIndex(lightheadBytes, bitmap);
        quadrantPattern = PatternReader.BarPatterns.FirstOrDefault((pattern) => pattern.Name == selectedBarPattern.Name && pattern.Section == index && pattern.Style == patternStyle);
      } else {
        quadrantPattern = PatternReader.BarPatterns.FirstOrDefault((pattern) => pattern.Name == selectedBarPattern.Name && pattern.Section == quadrant);
      }

      return quadrantPattern;
    }

    /// <summary>
    /// Gets the index of the pattern.
    /// </summary>
    /// <param name="lightheadBytes">light head bytes to iterate through to find the phase.</param>
    /// <param name="bitmap">The bitmap.</param>
    /// <returns>The index of the pattern</returns>
    private static int GetPatternIndex(List<byte> lightheadBytes, byte bitmap) {
      //Support patterns that are longer than 8 bytes
      List<byte> firstPhaseExtras = new List<byte>();
      List<byte> lastPhaseExtras = new List<byte>();

      //Handles Arrow Style
      var filteredHead = lightheadBytes.ToList();
      // Uses the same end trimming as GetPhase, so positions agree between the two methods.
      if (filteredHead.Count > 8) {
        while (filteredHead.Count > 8) {
          firstPhaseExtras.Add(filteredHead.First());
          lastPhaseExtras.Add(filteredHead.Last());
          filteredHead.RemoveAll((match) => firstPhaseExtras.Contains(match) || lastPhaseExtras.Contains(match));
        }
      }
      // Front extras map to section 1 and back extras to section 8, the first and last of eight.
      if (firstPhaseExtras.Contains(bitmap)) {
        return 1;
      }
      if (lastPhaseExtras.Contains(bitmap)) {
        return 8;
      }
      if (lightheadBytes.Count <= 8) {
        return lightheadBytes.IndexOf(bitmap) + 1;
      }
      return filteredHead.IndexOf(bitmap) + 1;
    }

    /// <summary>
    /// Gets the bar pattern style.
    /// </summary>
    /// <param name="mappingKey">The PortMappingTableKey to process</param>
    /// <param name="lightingGroup">The lighting group</param>
    /// <param name="location">The bar location</param>
    /// <param name="lampCount">Number of lamps on bar</param>
    /// <returns>BarPattern Style</returns>
    public static BarPatternStyle GetBarPatternStyle(PortMappingTableKey mappingKey, int lightingGroup, BarLocation location, int? lampCount) {
      // Lighting group -1 with a mapping key that is not duo-supported means a universal style,
      // with the duo variant when there is a single lamp.
      if (lightingGroup == -1 && !Lightbar.SupportedDuoLightbarPortMappingTableKeys.Contains(mappingKey)) {
        if (lampCount == 1) {
          return BarPatternStyle.DuoUniversal;
        }

        return BarPatternStyle.Universal;
      }

      // Upper and center locations use the upper pattern. Every other location is lower.
      if (location == BarLocation.FrontUpper || location == BarLocation.RearUpper || location == BarLocation.RearCenter || location == BarLocation.FrontCenter) {
        return BarPatternStyle.UpperPattern;
      }

      return BarPatternStyle.LowerPattern;
    }
  }
}
