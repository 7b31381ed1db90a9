// ScreenShareServerWindowがusingしている名前空間（この版では型を持たない）
namespace MessageDialog { }
