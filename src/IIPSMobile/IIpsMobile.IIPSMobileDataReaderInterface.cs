/*
 * Declares reading bytes of a file, chosen by id and offset, into a caller buffer.
 */
namespace IIPSMobile
{
    public interface IIPSMobileDataReaderInterface
    {
        bool Read(uint fileId, ulong offset, byte[] buff, ref uint readlength);
        uint GetLastReaderError();
    }
}
