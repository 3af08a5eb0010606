using System.Security.Cryptography;

/// <summary>
/// Random numbers from the system's cryptographic generator (the players' seats and the dice).
/// </summary>
public static class Arc4RandomNumberGenerator {

	public static int CryptographicallyRandomNumber () {
		byte[] bytes = new byte[4];
		RandomNumberGenerator.Fill (bytes);
		// The sign bit is cleared, so the number is never negative.
		return System.BitConverter.ToInt32 (bytes, 0) & int.MaxValue;
	}
}
