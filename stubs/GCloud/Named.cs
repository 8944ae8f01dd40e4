/*
 * Stand-ins for GCloud SDK types that the project only names: no member of them is read.
 */
namespace IIPSMobile
{
    public class IIPSMobileVersionCallBack
    {
        public enum VERSIONSTAGE
        {
        }

        public enum NOTICEACTIONTYPE
        {
        }
    }

    public class IIPSMobileErrorCodeCheck
    {
        public enum error_type
        {
        }
    }
}

namespace GCloudTdr
{
    public class TdrError
    {
        public enum ErrorType
        {
        }
    }
}
