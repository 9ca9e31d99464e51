public class Global {
	/// <summary>
	/// Shared start tile used for the camera focus, first cube and start arrow.
	/// </summary>
	public static IntVec2 startPos = new IntVec2(0, 30);

	// Debug options. They should never actually rely on runtime platform, just in case.
	public static readonly bool debugInvincible = false;
	public static readonly bool debugSkipActualPurchase = false;
	public static readonly bool debugDoNotFall = false;

    public static readonly bool allowCoinPurchase = true;
    public static readonly bool allowCubePurchase = true;
}
