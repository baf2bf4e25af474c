using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Alrano.CanCom.Instructions
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class PropNames
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal PropNames() { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager => 
                (object.ReferenceEquals(resourceMan, null)) ? (resourceMan = new ResourceManager("Alrano.CanCom.Instructions.PropNames", typeof(PropNames).Assembly)) : resourceMan;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get => 
                resourceCulture;
            set => resourceCulture = value;
        }

        public static string ActivationToneDelay =>
            ResourceManager.GetString("ActivationToneDelay", resourceCulture);

        public static string AddressOffset =>
            ResourceManager.GetString("AddressOffset", resourceCulture);

        public static string BacklightIntensity =>
            ResourceManager.GetString("BacklightIntensity", resourceCulture);

        public static string Bitmap =>
            ResourceManager.GetString("Bitmap", resourceCulture);

        public static string Command =>
            ResourceManager.GetString("Command", resourceCulture);

        public static string CommentField1 =>
            ResourceManager.GetString("CommentField1", resourceCulture);

        public static string CommentField2 =>
            ResourceManager.GetString("CommentField2", resourceCulture);

        public static string Delay =>
            ResourceManager.GetString("Delay", resourceCulture);

        public static string Device =>
            ResourceManager.GetString("Device", resourceCulture);

        public static string Header =>
            ResourceManager.GetString("Header", resourceCulture);

        public static string InputNumber =>
            ResourceManager.GetString("InputNumber", resourceCulture);

        public static string Intensity =>
            ResourceManager.GetString("Intensity", resourceCulture);

        public static string LedIntensity =>
            ResourceManager.GetString("LedIntensity", resourceCulture);

        public static string Length =>
            ResourceManager.GetString("Length", resourceCulture);

        public static string LowPowerDutyCycle =>
            ResourceManager.GetString("LowPowerDutyCycle", resourceCulture);

        public static string MaxOnTime =>
            ResourceManager.GetString("MaxOnTime", resourceCulture);

        public static string MaxOnTimeLowPowerDutyCycle =>
            ResourceManager.GetString("MaxOnTimeLowPowerDutyCycle", resourceCulture);

        public static string OutputNumber =>
            ResourceManager.GetString("OutputNumber", resourceCulture);

        public static string PatternIndex =>
            ResourceManager.GetString("PatternIndex", resourceCulture);

        public static string Phase =>
            ResourceManager.GetString("Phase", resourceCulture);

        public static string RelayNumber =>
            ResourceManager.GetString("RelayNumber", resourceCulture);

        public static string StateNumber =>
            ResourceManager.GetString("StateNumber", resourceCulture);

        public static string TaDisplayDirection =>
            ResourceManager.GetString("TaDisplayDirection", resourceCulture);

        public static string ToneIndex =>
            ResourceManager.GetString("ToneIndex", resourceCulture);
    }
}
