/*
 * Output connectors numbered 0x00 to 0x0C without gaps, with display text naming the connector and
 * its outputs.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    public enum OutputConnector
    {
        [Description("Not Specified")]
        None = 0x00,
        [Description("J1 - High Current Outputs")]
        CantrolJ1 = 0x01,
        [Description("J10 - Traffic Advisor Outputs")]
        CantrolJ10 = 0x02,
        [Description("J2 - LED Outputs")]
        CantrolJ2 = 0x03,
        [Description("J4 - LED & LC Outputs")]
        CantrolJ4 = 4,
        [Description("J1 - Outputs")]
        CenComJ1 = 0x05,
        [Description("J8 - Traffic Advisor Ouputs")]
        CenComJ8 = 0x06,
        [Description("J5 - Main Connector Outputs")]
        CenComJ5 = 0x07,
        [Description("J2 - High Current Outputs")]
        CenComJ2 = 0x08,
        [Description("Expansion Module Outputs")]
        ExpansionModule = 0x09,
        /// <summary>
        /// The short J names alias the Cantrol entries for J1, J2, J4 and J10 and the CenCom
        /// entries for J5 and J8. So J1 is 0x01, not CenComJ1 (0x05), and CenComJ1 and CenComJ2
        /// have no short alias.
        /// </summary>
        [Description("J1 - High Current Outputs")]
        J1 = CantrolJ1,
        [Description("J2 - LED Outputs")]
        J2 = CantrolJ2,
        [Description("J4 - LED & LC Outputs")]
        J4 = CantrolJ4,
        [Description("J10 - Traffic Advisor Outputs")]
        J10 = CantrolJ10,
        [Description("J5 - Main Connector Outputs")]
        J5 = CenComJ5,
        [Description("J8 - Traffic Advisor Ouputs")]
        J8 = CenComJ8,
        [Description("Power Latch")]
        PwrLatch = 0x0A,
        [Description("Main")]
        M = 0x0B,
        [Description("Siren")]
        S = 0x0C
    }
}
