/*
 * Describes an installed browser; BrowserStarter launches the executable given in Path.
 */
namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ブラウザ情報
    /// </summary>
    public class BrowserDto
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public string Version { get; set; }
    }
}
