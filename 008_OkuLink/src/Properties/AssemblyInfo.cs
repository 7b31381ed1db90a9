// log4net の設定はアプリケーション構成ファイル (OkuLink.exe.config) から読み込む
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
