/*
 * Holds XOR helpers that turn encoded strings back into text, one character at a time. SERT XORs
 * each character with a single integer key, but only when its caller is this same assembly, and
 * returns null otherwise. The two other methods XOR each character with the key character at the
 * same position, cycling through the key.
 */
using System.Linq;
using System.Text;

internal class Module1
{
    public static string SERT(string text, int key)
    {
        if (System.Reflection.Assembly.GetExecutingAssembly().FullName == System.Reflection.Assembly.GetCallingAssembly().FullName)
        {
            string source = text;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < source.Length; i++)
            {
                // The cast to char keeps only the low 16 bits, so the upper bits of key have no
                // effect.
                builder.Append((char)(source[i] ^ key));
            }
            return builder.ToString();
        }
        return null;
    }

    public static string XorDecryptFirst(string text, string key)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // For example, a 5-character text with a 2-character key uses key positions 0, 1, 0,
            // 1, 0; an empty key makes the modulo throw DivideByZeroException.
            char value = (char)(c ^ key[i % key.Length]);
            stringBuilder.Append(value);
        }
        return stringBuilder.ToString();
    }
    public static string XorDecryptSecond(string text, string key)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            char value = (char)(c ^ key[i % key.Length]);
            stringBuilder.Append(value);
        }
        return stringBuilder.ToString();
    }
}
