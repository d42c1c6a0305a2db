/// <summary>
/// A set of bits packed 32 to a word: bit i is bit i % 32 of bits[i / 32]. For example, 41 bits
/// take 2 words.
/// </summary>
public class BitBuffer {
	public uint[] bits;
	
	/// <summary>
	/// All bits start cleared; the count is rounded up to whole words.
	/// </summary>
	public BitBuffer(int bitCount) {
		bits = new uint[(bitCount + 31) / 32];
	}
	
	/// <summary>
	/// Uses the given words as they are, without copying them.
	/// </summary>
	public BitBuffer(uint[] bits) {
		this.bits = bits;
	}
	
	public bool this[int index] {
		get {
			return (bits[index / 32] & (1u << (index % 32))) != 0;
		}
		set {
			if (value) {
				bits[index / 32] |= 1u << (index % 32);
			} else {
				bits[index / 32] &= ~(1u << (index % 32));
			}
		}
	}
}
