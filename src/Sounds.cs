namespace Popo{
    /// <summary>
    /// Placeholder for sound IDs; it holds nothing yet.
    /// </summary>
    class Sounds { //so i can use it later
        public static readonly uint Sound;
    }
}
