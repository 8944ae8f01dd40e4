/*
 * Declares the TLV pack and unpack contracts. Each one works within a buffer of the given size and
 * advances a used byte count passed by ref.
 */
namespace GCloudTdr {
    public interface IPackable {
        TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt);
    }

    public interface IUnpackable {
        TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used);
    }
}
