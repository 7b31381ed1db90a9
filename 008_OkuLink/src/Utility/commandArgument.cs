/*
 * Value type holding three GUID strings; in a default instance each field is null.
 */
namespace OkuLink.Utility
{
    internal struct commandArgument
    {
        public string SCHEME_GUID;
        public string SUB_GUID;
        public string SETTING_GUID;
    }
}
