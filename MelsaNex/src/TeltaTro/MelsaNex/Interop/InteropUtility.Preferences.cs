namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        private const int MAX_FOLDER_PATH = 1024;

        /// <summary>
        /// The folder where the host keeps this kind of the user's files.
        /// </summary>
        public static unsafe string GetSpecialProFolder(SpecialFolders folder)
        {
            char* path = stackalloc char[MAX_FOLDER_PATH];
            if (Module1.GetSpecialProFolder((int)folder, path, MAX_FOLDER_PATH) == 0)
            {
                return null;
            }
            return new string(path);
        }
    }
}
