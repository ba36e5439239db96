/*
 * Produces a new string by XORing each character with an integer key, but only when the caller is
 * in this same assembly.
 */
using System.Text;

internal class Module1
{
    public static string SERT(string e, int n)
    {
        if (System.Reflection.Assembly.GetExecutingAssembly().FullName != System.Reflection.Assembly.GetCallingAssembly().FullName)
        {
            return null;
        }
        var stringBuilder = new System.Text.StringBuilder();
        var text = e;
        for (var index = 0; index < text.Length; index++)
        {
            var c = text[index];
            // The char cast keeps only the low 16 bits of the XOR result.
            stringBuilder.Append((char)(c ^ n));
        }
        return stringBuilder.ToString();
    }
}
