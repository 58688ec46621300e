/*
 * Accepts only the digits 0 to 9 and advances the caret; anything else returns the null character.
 */
namespace TMPro
{
	[System.Serializable]
	public class TMP_DigitValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
			if(ch >= '0' && ch <= '9')
			{
				pos++;
				return ch;
			}
			return '\0';
		}
	}
}
