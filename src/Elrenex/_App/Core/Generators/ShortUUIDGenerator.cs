/*
 * Produces prefixed random 8-character IDs made of letters and digits through the shortid library,
 * using one options object shared by all instances.
 */
using shortid;
using shortid.Configuration;

namespace Elrenex._App.Core.Generators
{
    public class ShortUUIDGenerator : IIDGenerator
    {
        private static GenerationOptions _options = new GenerationOptions(useNumbers: true, useSpecialCharacters: false, length: 8);
        private readonly string m_prefix;

        public ShortUUIDGenerator(string prefix = "")
        {
            m_prefix = prefix;
        }
        
        public string NextSeq()
        {
            return m_prefix + ShortId.Generate(_options);
        }

        public void SetSeed(int seed)
        {
            // This is a static library call, so the seed is not tied to this instance or its
            // prefix.
            ShortId.SetSeed(seed);
        }
    }
}
