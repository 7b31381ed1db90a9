/*
 * Holds the tool's settings as an XML-serializable object with root element SettingTool; each enum
 * member's XmlEnum name is the text written to and read from the XML. The constructor fills in
 * defaults, taking the four port values from the application settings. GetEnumValue reads an enum
 * member's XmlEnum name by reflection, and the two public getters use it to turn the product
 * choice and the protocol into text.
 */
using System;
using System.Xml.Serialization;

namespace SettingTool.Dto
{
	/// <summary>
	/// 設定値格納用DTO
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "SettingTool")]
	public class SettingToolDto
	{
		/// <summary>
		/// サービス使用製品
		/// </summary>
		public enum SERVER_USE
		{
			[XmlEnum(Name = "ASP版")]
			ASP,
			[XmlEnum(Name = "パッケージ版")]
			PKG,
		}

		/// <summary>
		/// サーバアドレス形式
		/// </summary>
		public enum SERVER_ADDRESS_TYPE
		{
			[XmlEnum(Name = "IP")]
			IP,
			[XmlEnum(Name = "HOST")]
			HOST,
		}

		/// <summary>
		/// サーバ側のプロトコル
		/// </summary>
		public enum SERVER_PROTOCOL
		{
			/// <summary>
			/// These XmlEnum names double as URL scheme prefixes, so GetServerAddressFullString can
			/// put one directly in front of the address.
			/// </summary>
			[XmlEnum(Name = "http://")]
			HTTP,
			[XmlEnum(Name = "https://")]
			HTTPS,
		}

		/// <summary>
		/// ポート設定
		/// </summary>
		public enum PORT_SETTING
		{
			[XmlEnum(Name = "NOCHANGE")]
			NOCHANGE,
			[XmlEnum(Name = "CHANGE")]
			CHANGE,
		}

		/// <summary>
		/// サービス使用製品
		/// </summary>
		public SERVER_USE ServerUse
		{
			get;
			set;
		}

		/// <summary>
		/// サーバ側のプロトコル
		/// </summary>
		public SERVER_PROTOCOL ServerProtocol
		{
			get;
			set;
		}

		/// <summary>
		/// サーバアドレス形式
		/// </summary>
		public SERVER_ADDRESS_TYPE ServerAddressType
		{
			get;
			set;
		}

		/// <summary>
		/// サーバアドレス
		/// </summary>
		public string ServerAddress
		{
			get;
			set;
		}

		/// <summary>
		/// サーバアドレスチェック（環境測定にて使用する）
		/// </summary>
		public bool ServerAddressCheck
		{
			get;
			set;
		}

		/// <summary>
		/// ライセンスコード
		/// </summary>
		public string LicenseCode
		{
			get;
			set;
		}

		/// <summary>
		/// ライセンスコードチェック（環境測定にて使用する）
		/// </summary>
		public bool LicenseCodeCheck
		{
			get;
			set;
		}

		/// <summary>
		/// ポート設定
		/// </summary>
		public PORT_SETTING PortSetting
		{
			get;
			set;
		}

		/// <summary>
		/// PostgreSQLの待ち受けポート
		/// </summary>
		public string PostgreSQLPort
		{
			get;
			set;
		}

		/// <summary>
		/// Jettyの待ち受けポート
		/// </summary>
		public string JettyPort
		{
			get;
			set;
		}

		/// <summary>
		/// VelvoMexの待ち受けポート(HTTP)
		/// </summary>
		public string VelvoMexHttpPort
		{
			get;
			set;
		}

		/// <summary>
		/// VelvoMexの待ち受けポート(UDP)
		/// </summary>
		public string VelvoMexUdpPort
		{
			get;
			set;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SettingToolDto()
		{
			// XmlSerializer also builds objects through this parameterless constructor, so any
			// element missing from the XML keeps the default set here.
			ServerUse = SERVER_USE.ASP;
			ServerProtocol = SERVER_PROTOCOL.HTTP;
			ServerAddressType = SERVER_ADDRESS_TYPE.IP;
			ServerAddress = string.Empty;
			ServerAddressCheck = true;
			LicenseCode = string.Empty;
			LicenseCodeCheck = true;
			PortSetting = PORT_SETTING.NOCHANGE;
			// Ports are held as strings, so no numeric range check happens on this path.
			PostgreSQLPort = Properties.Settings.Default.PostgreSQLPort;
			JettyPort = Properties.Settings.Default.JettyPort;
			VelvoMexHttpPort = Properties.Settings.Default.VelvoMexHttpPort;
			VelvoMexUdpPort = Properties.Settings.Default.VelvoMexUdpPort;
		}

		/// <summary>
		/// 指定したEnumのXmlEnumAttribute定義値を返す
		/// </summary>
		/// <param name="selectEnum">Enum</param>
		/// <returns>同じ値のEnumのXmlEnumAttribute定義値</returns>
		private string GetEnumValue(System.Enum selectEnum)
		{
			// Finds the enum's public static field named after the value's ToString text and reads
			// its XmlEnum attribute from it; inherited attributes are not searched.
			XmlEnumAttribute[] attributes = selectEnum.GetType().GetField(selectEnum.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false) as XmlEnumAttribute[];
			if (attributes != null && attributes.Length != 0)
			{
				return attributes[0].Name;
			}
			else
			{
				// A member without an XmlEnum attribute falls back to its identifier name, for
				// example PKG instead of its display text.
				return selectEnum.ToString();
			}
		}

		/// <summary>
		/// サービス使用製品と等しいEnumの文字列を返す
		/// </summary>
		/// <returns>Enum文字列(XmlEnumAttribute値)</returns>
		public string GetServerUseString()
		{
			return GetEnumValue(ServerUse);
		}

		/// <summary>
		/// サーバアドレスとプロトコルを加えたアドレス文字列を返す
		/// </summary>
		/// <returns>サーバアドレスとプロトコルを加えたアドレス文字列</returns>
		public string GetServerAddressFullString()
		{
			return GetEnumValue(ServerProtocol) + ServerAddress;
		}
	}
}
