/*
 * Pairs a display name with a TaFlashOperation so a choice list can show text while code reads the
 * operation.
 */
using Alrano.CenCom.Sapphire.Enums;
namespace Alrano.CenCom.Sapphire.Model
{
    public class TaFlashOption
    {
        public string Name { get; private set; }
        public TaFlashOperation Operation { get; private set; }
        public TaFlashOption(string name, TaFlashOperation operation)
        {
            Name = name;
            Operation = operation;
        }
        public override string ToString()
        {
            // A null or empty name falls back to the type name.
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return GetType().ToString();
        }
    }
}
