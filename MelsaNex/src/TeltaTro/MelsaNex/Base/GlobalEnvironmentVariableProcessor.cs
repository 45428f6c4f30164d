namespace TeltaTro.MelsaNex.Base
{
    /// <summary>
    /// Settings of the program's environment that hold for the whole process.
    /// </summary>
    public class GlobalEnvironmentVariableProcessor
    {
        private static bool _isEnglishMelsaNex = true;

        /// <summary>
        /// Records whether the program runs with its English user interface.
        /// </summary>
        public static void IsEnglishMelsaNex(bool isEnglish)
        {
            _isEnglishMelsaNex = isEnglish;
        }
    }
}
