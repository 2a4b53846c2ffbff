// to find word structure

using System.Globalization;
using System.Text;

namespace QuateVia.ZalnenorTools.Content
{
    /// <summary>
    /// Can find the word structure. Example word "soitin" => structure "CVVCVC", where C - is consonant V - vocal
    /// </summary>
    public class WordStructure
    {
        /// <summary>
        /// Gets word structure. For example word "soitin" => structure "CVVCVC", where C - is consonant V - vocal
        /// </summary>
        /// <param name="text">word string</param>
        /// <returns>the word structure</returns>
        public static string GetStructure(string text)
        {
            // Text of length 0 or 1 returns null rather than a structure.
            if (text == null || text.Length <= 1)
            {
                return null;
            }
            // Lowercases with a fixed culture so the vowel check does not depend on system locale.
            text = text.ToLower(CultureInfo.CreateSpecificCulture("en-US"));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // Non-letters, such as hyphens and digits, are copied through unchanged.
                if (!char.IsLetter(text[i]))
                {
                    sb.Append(text[i]);
                }
                else
                {
                    if ("aeiouyäöå".IndexOf(text[i]) >= 0)
                    {
                        // A vowel next to the same vowel is marked 'L'. For example "saari" gives
                        // "CLLCV".
                        if (i > 0 && text[i - 1] == text[i] || i < (text.Length - 1) && text[i + 1] == text[i])
                        {
                            sb.Append('L');
                        }
                        else
                        {
                            sb.Append('V');
                        }
                    }
                    else
                    {
                        sb.Append('C');
                    }
                }
            }
            return sb.ToString();
        }
    }
}
