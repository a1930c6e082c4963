// Stand-in for Photon Fusion's network data types: INetworkStruct, fixed-size NetworkString/NetworkBool/NetworkArray, PlayerRef and the weaver attributes.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Fusion
{
    /// <summary>Marks a struct that Fusion copies as a fixed-size block of 4-byte words.</summary>
    public interface INetworkStruct { }

    /// <summary>Marks the size types (_8, _16, …) that give NetworkString its storage.</summary>
    public interface IFixedStorage { }

    [StructLayout(LayoutKind.Explicit, Size = 4 * 8)] public struct _8 : IFixedStorage { }
    [StructLayout(LayoutKind.Explicit, Size = 4 * 16)] public struct _16 : IFixedStorage { }
    [StructLayout(LayoutKind.Explicit, Size = 4 * 32)] public struct _32 : IFixedStorage { }
    [StructLayout(LayoutKind.Explicit, Size = 4 * 64)] public struct _64 : IFixedStorage { }
    [StructLayout(LayoutKind.Explicit, Size = 4 * 128)] public struct _128 : IFixedStorage { }
    [StructLayout(LayoutKind.Explicit, Size = 4 * 512)] public struct _512 : IFixedStorage { }

    /// <summary>
    /// A string of at most Capacity characters (code points) kept inline: a length word and one
    /// 4-byte word per character, so it is unmanaged and 4 * (N + 1) bytes long.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NetworkString<TSize> : IEquatable<NetworkString<TSize>> where TSize : unmanaged, IFixedStorage
    {
        private int _length;
        private TSize _data;

        public static int Capacity => Unsafe.SizeOf<TSize>() / 4;

        public NetworkString(string value) : this() { Value = value; }

        public string Value
        {
            get
            {
                var words = MemoryMarshal.CreateReadOnlySpan(ref Unsafe.As<TSize, uint>(ref Unsafe.AsRef(in _data)), Capacity);
                var sb = new StringBuilder(_length);
                for (var i = 0; i < _length; i++) sb.Append(new Rune(words[i]).ToString());
                return sb.ToString();
            }
            set
            {
                var words = MemoryMarshal.CreateSpan(ref Unsafe.As<TSize, uint>(ref _data), Capacity);
                words.Clear();
                _length = 0;
                // Characters past the capacity are dropped, as Fusion truncates.
                foreach (var rune in (value ?? "").EnumerateRunes())
                {
                    if (_length == words.Length) break;
                    words[_length++] = (uint)rune.Value;
                }
            }
        }

        public static implicit operator NetworkString<TSize>(string value) => new NetworkString<TSize>(value);
        public static implicit operator string(NetworkString<TSize> value) => value.Value;

        public bool Equals(NetworkString<TSize> other) => Value == other.Value;
        public override bool Equals(object obj) => obj is NetworkString<TSize> other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(NetworkString<TSize> a, NetworkString<TSize> b) => a.Equals(b);
        public static bool operator !=(NetworkString<TSize> a, NetworkString<TSize> b) => !a.Equals(b);
        public override string ToString() => Value;
    }

    /// <summary>A bool stored in a 4-byte word.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NetworkBool : IEquatable<NetworkBool>
    {
        private int _value;

        public NetworkBool(bool value) { _value = value ? 1 : 0; }

        public static implicit operator bool(NetworkBool value) => value._value != 0;
        public static implicit operator NetworkBool(bool value) => new NetworkBool(value);

        public bool Equals(NetworkBool other) => (bool)this == (bool)other;
        public override bool Equals(object obj) => obj is NetworkBool other && Equals(other);
        public override int GetHashCode() => _value != 0 ? 1 : 0;
        public override string ToString() => ((bool)this).ToString();
    }

    /// <summary>
    /// A fixed-length view over storage it does not own: copies share the same elements. The
    /// default value has no storage (Length 0), which is what a [Networked] property returns
    /// without Fusion's weaver.
    /// </summary>
    public struct NetworkArray<T>
    {
        private readonly T[] _storage;

        public NetworkArray(T[] storage) { _storage = storage; }

        public int Length => _storage?.Length ?? 0;

        public T Get(int index)
        {
            if ((uint)index >= (uint)Length) throw new IndexOutOfRangeException();
            return _storage[index];
        }

        public T Set(int index, T value)
        {
            if ((uint)index >= (uint)Length) throw new IndexOutOfRangeException();
            return _storage[index] = value;
        }

        public T this[int index]
        {
            get => Get(index);
            set => Set(index, value);
        }
    }

    /// <summary>A player's slot in a session, one 4-byte word.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PlayerRef : INetworkStruct, IEquatable<PlayerRef>
    {
        private int _index;

        public bool Equals(PlayerRef other) => _index == other._index;
        public override bool Equals(object obj) => obj is PlayerRef other && Equals(other);
        public override int GetHashCode() => _index;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a.Equals(b);
        public static bool operator !=(PlayerRef a, PlayerRef b) => !a.Equals(b);
    }

    /// <summary>Marks a property whose storage Fusion's weaver puts in the networked state.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class NetworkedAttribute : Attribute { }

    /// <summary>The fixed element count of a networked collection or string.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class CapacityAttribute : Attribute
    {
        public CapacityAttribute(int length) { }
    }

    /// <summary>The size in 4-byte words that the weaver gave a network struct.</summary>
    [AttributeUsage(AttributeTargets.Struct)]
    public sealed class NetworkStructWeavedAttribute : Attribute
    {
        public NetworkStructWeavedAttribute(int wordCount) { }
    }
}
