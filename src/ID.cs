/*
 * Builds random strings of lowercase letters and digits from a shared cryptographic generator.
 */
using System.Linq;
using System.Security.Cryptography;

public static class ID {
    private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    public static string GenerateAlphanumeric(int length = 16) {
        const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        return new string(Enumerable.Repeat(chars, length)
          .Select(s => s[NextIndex(s.Length)]).ToArray());
    }

    private static int NextIndex(int max) {
        var buffer = new byte[1];
        // Rejection sampling: for 36 characters the limit is 252, so bytes 252 to 255 are redrawn
        // and each character is equally likely.
        int limit = 256 - 256 % max;
        do {
            random.GetBytes(buffer);
        } while (buffer[0] >= limit);
        return buffer[0] % max;
    }
  }
