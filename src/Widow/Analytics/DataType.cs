namespace Widow.Analytics
{
	/// <summary>
	/// The keys of the values an AnalyticsBuilder carries to the backends.
	/// </summary>
	public enum DataType
	{
		RegisteringTo,
		LevelName,
		DurationSeconds,
		ItemName,
		ItemID,
		Currency,
		ItemAmount,
		CurrencyChangeAmount,
		SpentReason,
		AdType,
		AdConclusion
	}
}
