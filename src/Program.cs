namespace SoundSequence
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (SoundSequence game = new SoundSequence())
            {
                game.Run();
            }
        }
    }
#endif
}
