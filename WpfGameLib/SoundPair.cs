namespace WpfGameLib
{
    /// <summary>
    /// A sound's access name (what StartSound is given) and its WAV file, relative to the
    /// program's folder.
    /// </summary>
    public class SoundPair
    {
        public SoundPair(string aAccessName, string aFileName)
        {
            AccessName = aAccessName;
            FileName = aFileName;
        }

        public string AccessName { get; set; }

        public string FileName { get; set; }
    }
}
