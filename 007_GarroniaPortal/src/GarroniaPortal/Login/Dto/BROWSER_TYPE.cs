namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ブラウザ種別。実行ファイル名が空のUNKNOWNは何にでも一致するため最後に置く
    /// </summary>
    public enum BROWSER_TYPE
    {
        IE,
        CHROME,
        EDGE,
        UNKNOWN
    }
}
