/// <summary>
/// Banner sizes, with SmartBanner as the single value, numbered 0.
/// </summary>
public enum BannerSize {
	SmartBanner
}
