namespace calteTor
{
	/// <summary>
	/// The window edge being dragged; each value equals its WMSZ_* code in WM_SIZING's wParam.
	/// </summary>
	enum ResizingEdge
	{
		Left = 1,
		Right = 2,
		Top = 3,
		TopLeft = 4,
		TopRight = 5,
		Bottom = 6,
		BottomLeft = 7,
		BottomRight = 8
	}
}
