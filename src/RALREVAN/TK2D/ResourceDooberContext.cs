namespace RALREVAN.TK2D
{
    /// <summary> Set of string constants used to call out specific doober specs</summary>   
    public class ResourceDooberContext
    {
        /// <summary>
        /// Context keys passed as strDooberContext when looking up doober behavior specs.
        /// </summary>
        public const string SpentSC_Screen = "SpentSC_Screen";
        public const string SpentMC_Screen = "SpentMC_Screen";
        public const string SpentHC_Screen = "SpentHC_Screen";
    }
}
