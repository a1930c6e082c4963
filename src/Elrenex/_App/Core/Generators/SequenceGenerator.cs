/*
 * Produces prefixed numeric IDs from one static counter shared by every instance, whatever its
 * prefix.
 */
using System.Threading;

namespace Elrenex._App.Core.Generators
{
    public class SequenceGenerator : IIDGenerator
    {
        private static int _counter = 0;
        private readonly string m_prefix;

        public SequenceGenerator(string prefix = "")
        {
            m_prefix = prefix;
        }
        
        public string NextSeq()
        {
            // The atomic increment stops concurrent callers from getting the same number; after
            // SetSeed(41), prefix "A" yields "A42".
            int value = Interlocked.Increment(ref _counter);
            return m_prefix + value.ToString();
        }

        public void SetSeed(int seed)
        {
            _counter = seed;
        }
    }
}
