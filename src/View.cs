// The order of GameController's views
public enum View {
	INFO, FMENU
}
