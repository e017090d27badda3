/// <summary>
/// Card2D is 0 and is the default. ScrollViewItem is 4.
/// </summary>
public enum eSelectableObjectType {
	Card2D, //2D card
	DeckLayout2D, //deck layout, for player Hands
	Token3D, //unit on the Field
	Dock3D, //timeline dock, etc
	ScrollViewItem //a Thumbnail item in a Scroll View
}
