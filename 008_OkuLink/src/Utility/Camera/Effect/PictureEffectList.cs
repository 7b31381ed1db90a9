/*
 * Holds the adjustment values for one picture effect and offers preset lists; every field starts
 * at 0 and each preset sets only some of them, leaving the rest at 0. AdjustImage reads only
 * Brightness, Contrust and Negative.
 */
namespace OkuLink.Utility.Camera.Effect
{
	class PictureEffectList
	{

		/// <summary>
		/// 明るさ
		/// </summary>
		public float Brightness = 0 ;

		/// <summary>
		/// コントラスト
		/// </summary>
		public float Contrust = 0 ;

		/// <summary>
		/// あざやかさ
		/// </summary>
		public float Sharpness = 0 ;

		/// <summary>
		/// 明るさの強調範囲
		/// </summary>
		public float Hightlight = 0 ;

		/// <summary>
		/// 影の調節
		/// </summary>
		public float Shadow = 0 ;

		/// <summary>
		/// ネガ
		/// </summary>
		public float Negative = 0 ;


		/// <summary>
		/// デフォルトの値のリストを取得
		/// </summary>
		/// <returns></returns>
		public static PictureEffectList GetEffectDefault(){

			PictureEffectList list = new PictureEffectList();

			list.Brightness = 0.1F ;
			// Contrust 2 gives AdjustImage a scale of 1.02 squared, about 1.04.
			list.Contrust = 2 ;
			list.Sharpness = 0 ;
			list.Hightlight = 0.1F ;

			return list ;
		}


		/// <summary>
		/// フィルタ1試作
		/// </summary>
		/// <returns></returns>
		public static PictureEffectList GetEffect1()
		{
			PictureEffectList list = new PictureEffectList();

			list.Brightness = 0.01F;
			list.Contrust = 38;
			list.Sharpness = 0.1F;
			list.Hightlight = 255.0F;

			return list;
		}

		/// <summary>
		/// フィルタ2試作
		/// </summary>
		/// <returns></returns>
		public static PictureEffectList GetEffect2()
		{
			PictureEffectList list = new PictureEffectList();

			list.Brightness = 0.05F;
			list.Sharpness = 0.9F;
			list.Contrust =10F;
			list.Shadow = 77F;

			return list;
		}


		public static PictureEffectList GetEffect3()
		{
			PictureEffectList list = new PictureEffectList();

			list.Sharpness = 0.1F;
			list.Hightlight = 179F;
			list.Shadow = 77F;
			// Any non-zero Negative, here -255, makes AdjustImage invert the colours; Contrust
			// stays 0, so its scale is 1.
			list.Negative = -255F;
			
			return list;
		}
	}
}
