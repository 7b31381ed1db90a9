// 各ファイルがusingしている名前空間（この版では型を持たない）
namespace GarroniaPortal.Common.Logic { }
namespace GarroniaPortal.Common.Core { }
namespace DaldeZa.Main.Frame { }
