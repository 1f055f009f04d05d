namespace Agilent.SA.NR5G
{
	/// <summary>Carrier allocation; the numbers match LteAdvCarrierAllocType.</summary>
	public enum NR5GCarrierAllocType
	{
		Contiguous,
		NonContiguous
	}

	/// <summary>Where the interferer sits: in the gap between the sub-blocks, or outside the whole band.</summary>
	public enum NR5GInterferenceRegionType
	{
		Inside,
		Outside
	}

	public enum NR5GInterferenceOffsetSide
	{
		LowerSide,
		UpperSide
	}

	/// <summary>The carrier whose setup parameters a recall loads.</summary>
	public enum NR5GExtendedCarrier
	{
		None,
		Bwcc
	}
}
