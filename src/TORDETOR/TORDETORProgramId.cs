namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Program identifiers; every non-zero value is a distinct power of two on its own bit, for
	/// example PRO is 8 (bit 3) and Trial is bit 29.
	/// </summary>
	public enum TORDETORProgramId
	{
		None = 0,
		Trial = 536870912,
		TORDETOR = 2,
		PRO = 8,
		VCA = 64,
		SRA = 128,
		EXA = 256,
		MOA = 512,
		SPA = 1024,
		VPI = 2048,
		CSA = 4096,
		CPA = 8192,
		DPT = 16384,
		ORT = 32768,
		ATA = 65536,
		PSA = 131072,
		VCA2 = 262144,
		EPA = 524288
	}
}
