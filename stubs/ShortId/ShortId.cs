// Stand-in for the shortid package: random short ids from letters, optional digits and "_-".
using System;
using System.Text;
using shortid.Configuration;

namespace shortid
{
    public static class ShortId
    {
        private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Numbers = "0123456789";
        private const string Specials = "_-";

        private static readonly object _lock = new object();
        private static Random _random = new Random();

        /// <summary>
        /// Length is not checked here; the shortid package throws for lengths below 8.
        /// </summary>
        public static string Generate(GenerationOptions options)
        {
            var pool = Letters + (options.UseNumbers ? Numbers : "") + (options.UseSpecialCharacters ? Specials : "");
            var sb = new StringBuilder(options.Length);
            lock (_lock)
            {
                for (var i = 0; i < options.Length; i++) sb.Append(pool[_random.Next(pool.Length)]);
            }
            return sb.ToString();
        }

        /// <summary>Reseeds the shared generator, so the ids that follow repeat for the same seed.</summary>
        public static void SetSeed(int seed)
        {
            lock (_lock) _random = new Random(seed);
        }
    }
}

namespace shortid.Configuration
{
    public class GenerationOptions
    {
        public bool UseNumbers { get; }
        public bool UseSpecialCharacters { get; }
        public int Length { get; }

        public GenerationOptions(bool useNumbers = false, bool useSpecialCharacters = true, int length = 8)
        {
            UseNumbers = useNumbers;
            UseSpecialCharacters = useSpecialCharacters;
            Length = length;
        }
    }
}
