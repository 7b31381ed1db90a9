namespace SettingTool.Dto
{
	/// <summary>
	/// 設定シートのKEY-VALUE格納用DTO
	/// </summary>
	public class SettingDataTableDto
	{
		/// <summary>
		/// データキー
		/// </summary>
		public string Key
		{
			// No constructor assigns a default, so Key and Value stay null until set.
			get;
			set;
		}

		/// <summary>
		/// データ値
		/// </summary>
		public string Value
		{
			get;
			set;
		}
	}
}
