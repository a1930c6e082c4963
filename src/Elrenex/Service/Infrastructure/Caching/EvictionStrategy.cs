/*
 * Declares the two eviction orders, LRU and FIFO, as enum values.
 */
namespace Elrenex.Service.Infrastructure.Caching
{
    public enum EvictionStrategy
    {
        LRU,
        FIFO
    }
}
