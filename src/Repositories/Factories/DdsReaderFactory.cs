/*
 * Exposes one process-wide DdsReader through a static property, created once when the class is
 * first used.
 */
using Ralmevan.ReplacementTokens.Repositories.Readers;

namespace Ralmevan.ReplacementTokens.Repositories.Factories
{
    public class DdsReaderFactory
    {
        public static IDdsReader Instance { get; private set; }

        static DdsReaderFactory()
        {
            Instance = new DdsReader();
        }
    }
}
