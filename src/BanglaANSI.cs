/*
 * Converts Bengali text from Unicode into a string of BN_ANSI codes, one char per code, which
 * serve as a font's glyph encoding, and separately swaps ASCII digits for Bengali digits.
 * UnicodeToANSI maps each UTF-16 code unit to one or two BN_ANSI codes in a list, then reworks
 * that list in passes: hasant sequences and some vowel signs collapse into single conjunct codes,
 * NONE placeholders are removed, pre-base vowel signs move in front of their consonant, and the
 * reph is moved after the consonant it sits on while the string is built. The static constructor
 * fills the tables that these passes and ASCIItoUnicodeDigits share. PrintUnicode and PrintANSI
 * only log intermediate states through Debug.Log when debugPrint is set.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Text;

/// <summary>
/// A MonoBehaviour whose state is all static, so every caller shares the same tables and no
/// instance is needed to convert text.
/// </summary>
public class BanglaANSI : MonoBehaviour
{
	/// <summary>
	/// Vowel-sign codes, including the two word-start variants and the AU length mark, used to
	/// recognise a vowel sign sitting between a hasant and YA or RA, or right after a REF.
	/// </summary>
	static List<BN_ANSI> ansiVowelChars;
	/// <summary>
	/// Subscript and side forms that a hasant pass can leave after a consonant; the reordering pass
	/// uses this list to make a pre-base vowel sign jump over both the consonant and its subform.
	/// </summary>
	static List<BN_ANSI> ansiComplexNumEndPart;
	/// <summary>
	/// Indexed by digit value: numBangla[i] must hold Bengali digit i, which ASCIItoUnicodeDigits
	/// relies on.
	/// </summary>
	public static BN_UNICODE[] numBangla;

	/// <summary>
	/// Runs once before the class is first used, so the tables are filled before any conversion
	/// reads them.
	/// </summary>
	static BanglaANSI()
	{
		ansiVowelChars = new List<BN_ANSI> {
			 BN_ANSI.VOWEL_AA,
			 BN_ANSI.VOWEL_I,
			 BN_ANSI.VOWEL_II,
			 BN_ANSI.VOWEL_U,
			 BN_ANSI.VOWEL_UU,
			 BN_ANSI.VOWEL_VOCALIC_R,
			 BN_ANSI.VOWEL_E,
			 BN_ANSI.VOWEL_E_START,
			 BN_ANSI.VOWEL_AI,
			 BN_ANSI.VOWEL_AI_START,
			 BN_ANSI.AU_LENGTH_MARK,
		};
		ansiComplexNumEndPart = new List<BN_ANSI> {
			BN_ANSI.HASANT_BA,
			BN_ANSI.HASANT_MA,
			BN_ANSI.HASANT_NA_SIDE,
			BN_ANSI.HASANT_BHA,
			BN_ANSI.HASANT_LA,
			BN_ANSI.HASANT_DHA,
			BN_ANSI.HASANT_TA,
			BN_ANSI.HASANT_KA,
			BN_ANSI.HASANT_KA_HASANT_RA,
			BN_ANSI.HASANT_NA,
			BN_ANSI.HASANT_RA,
			BN_ANSI.HASANT_RA2,
			BN_ANSI.HASANT_YA,
		};
		numBangla = new BN_UNICODE[10] {
			BN_UNICODE.DIGIT_0,
			BN_UNICODE.DIGIT_1,
			BN_UNICODE.DIGIT_2,
			BN_UNICODE.DIGIT_3,
			BN_UNICODE.DIGIT_4,
			BN_UNICODE.DIGIT_5,
			BN_UNICODE.DIGIT_6,
			BN_UNICODE.DIGIT_7,
			BN_UNICODE.DIGIT_8,
			BN_UNICODE.DIGIT_9
		};
	}

	/// <summary>
	/// Expects an even byte count, since each step reads bytes[i + 1]; each pair is logged as the
	/// hex of its 16-bit value followed by the character that Encoding.Unicode decodes from the
	/// same two bytes.
	/// </summary>
	public static void PrintUnicode(byte[] bytes)
	{
		string printText = string.Empty;
		for (int i = 0; i < bytes.Length; i += 2) {
			uint value = System.BitConverter.ToUInt16(new byte[2] { bytes[i], bytes[i + 1] }, 0);
			printText += value.ToString("X") + "( " + Encoding.Unicode.GetString(new byte[2] { bytes[i], bytes[i + 1] }) + " ), ";
		}
		Debug.Log("UNICODE : " + printText);
	}

	/// <summary>
	/// Logs each code as its numeric value in hex followed by its enum name, in list order.
	/// </summary>
	public static void PrintANSI(List<BN_ANSI> charsANSI)
	{
		string printText = string.Empty;
		for (int i = 0; i < charsANSI.Count; i++) {
			printText += ( ( int ) charsANSI[ i ] ).ToString( "X" ) + "( " + charsANSI[ i ].ToString() + " ), ";
		}
		Debug.Log("ANSI : " + printText);
	}

	/// <summary>
	/// Builds charsANSI in one forward pass, then edits it in place. Cleared slots are set to NONE
	/// rather than removed, so indices stay stable until the removal pass. Returns an empty string
	/// for empty input.
	/// </summary>
	public static string UnicodeToANSI(string strUnicode, bool debugPrint)
	{
		// Encoding.Unicode gives UTF-16 little-endian, two bytes per code unit, which is why every
		// loop below steps by 2.
		byte[] byteArray = Encoding.Unicode.GetBytes(strUnicode);
		List<BN_ANSI> charsANSI = new List<BN_ANSI>();
		bool skipNext = false;
		uint lastWord = 0;
		uint currentWord = 0;
		uint nextWord = 0;
		for (int i = 0; i < byteArray.Length; i += 2) {
			// This pair is used only for the debug print.
			byte[] uniFormatArr = { byteArray[i], byteArray[i + 1] };

			if (debugPrint) {
				BanglaANSI.PrintUnicode(uniFormatArr);
			}

			lastWord = currentWord;
			// nextWord holds the unit peeked on the previous step, which is the unit at i, so it
			// is reused; the direct read happens on the first step or when the peeked unit was 0.
			currentWord = nextWord == 0 ? System.BitConverter.ToUInt16(new byte[2] { byteArray[i], byteArray[i + 1] }, 0) : nextWord;
			// Peeks only when two more bytes exist; on the last unit nextWord keeps its old value,
			// which matches the current unit.
			if ( i < byteArray.Length - 3) {
				nextWord = System.BitConverter.ToUInt16(new byte[2] { byteArray[i + 2], byteArray[i + 3] }, 0);
			}

			BN_ANSI vowelStartCode = BN_ANSI.NONE;
			BN_ANSI mainCode = BN_ANSI.NONE;
			BN_ANSI vowelEndCode = BN_ANSI.NONE;

			// The last three codes emitted so far, or SPACE when the list is shorter; the NUKTA
			// case reads nCode1 to rewrite the previous letter.
			BN_ANSI nCode1 = charsANSI.Count > 0 ? charsANSI[charsANSI.Count - 1] : BN_ANSI.SPACE;
			BN_ANSI nCode2 = charsANSI.Count > 1 ? charsANSI[charsANSI.Count - 2] : BN_ANSI.SPACE;
			BN_ANSI nCode3 = charsANSI.Count > 2 ? charsANSI[charsANSI.Count - 3] : BN_ANSI.SPACE;

			// No default case: a code unit without a case leaves mainCode at NONE and adds nothing
			// to the list.
			switch (((BN_UNICODE)currentWord)) {
			case BN_UNICODE.CANDRABINDU:
				mainCode = BN_ANSI.CANDRABINDU;
				break;
			case BN_UNICODE.ANUSVARA:
				mainCode = BN_ANSI.ANUSVARA;
				break;
			case BN_UNICODE.VISARGA:
				mainCode = BN_ANSI.VISARGA;
				break;
			case BN_UNICODE.A:
				mainCode = BN_ANSI.A;
				break;
			// The independent AA vowel is written as the letter A followed by the AA vowel sign.
			case BN_UNICODE.AA:
				mainCode = BN_ANSI.A;
				vowelEndCode = BN_ANSI.VOWEL_AA;
				break;
			case BN_UNICODE.I:
				mainCode = BN_ANSI.I;
				break;
			case BN_UNICODE.II:
				mainCode = BN_ANSI.II;
				break;
			case BN_UNICODE.U:
				mainCode = BN_ANSI.U;
				break;
			case BN_UNICODE.UU:
				mainCode = BN_ANSI.UU;
				break;
			case BN_UNICODE.VOCALIC_R:
				mainCode = BN_ANSI.VOCALIC_R;
				break;
			case BN_UNICODE.E:
				mainCode = BN_ANSI.E;
				break;
			case BN_UNICODE.AI:
				mainCode = BN_ANSI.AI;
				break;
			case BN_UNICODE.O:
				mainCode = BN_ANSI.O;
				break;
			case BN_UNICODE.AU:
				mainCode = BN_ANSI.AU;
				break;
			case BN_UNICODE.KA:
				mainCode = BN_ANSI.KA;
				break;
			case BN_UNICODE.KHA:
				mainCode = BN_ANSI.KHA;
				break;
			case BN_UNICODE.GA:
				mainCode = BN_ANSI.GA;
				break;
			case BN_UNICODE.GHA:
				mainCode = BN_ANSI.GHA;
				break;
			case BN_UNICODE.NGA:
				mainCode = BN_ANSI.NGA;
				break;
			case BN_UNICODE.CA:
				mainCode = BN_ANSI.CA;
				break;
			case BN_UNICODE.CHA:
				mainCode = BN_ANSI.CHA;
				break;
			case BN_UNICODE.JA:
				mainCode = BN_ANSI.JA;
				break;
			case BN_UNICODE.JHA:
				mainCode = BN_ANSI.JHA;
				break;
			case BN_UNICODE.NYA:
				mainCode = BN_ANSI.NYA;
				break;
			case BN_UNICODE.TTA:
				mainCode = BN_ANSI.TTA;
				break;
			case BN_UNICODE.TTHA:
				mainCode = BN_ANSI.TTHA;
				break;
			case BN_UNICODE.DDA:
				mainCode = BN_ANSI.DDA;
				break;
			case BN_UNICODE.DDHA:
				mainCode = BN_ANSI.DDHA;
				break;
			case BN_UNICODE.NNA:
				mainCode = BN_ANSI.NNA;
				break;
			case BN_UNICODE.TA:
				mainCode = BN_ANSI.TA;
				break;
			case BN_UNICODE.THA:
				mainCode = BN_ANSI.THA;
				break;
			case BN_UNICODE.DA:
				mainCode = BN_ANSI.DA;
				break;
			case BN_UNICODE.DHA:
				mainCode = BN_ANSI.DHA;
				break;
			case BN_UNICODE.NA:
				mainCode = BN_ANSI.NA;
				break;
			case BN_UNICODE.PA:
				mainCode = BN_ANSI.PA;
				break;
			case BN_UNICODE.PHA:
				mainCode = BN_ANSI.PHA;
				break;
			case BN_UNICODE.BA:
				mainCode = BN_ANSI.BA;
				break;
			case BN_UNICODE.BHA:
				mainCode = BN_ANSI.BHA;
				break;
			case BN_UNICODE.MA:
				mainCode = BN_ANSI.MA;
				break;
			case BN_UNICODE.YA:
				mainCode = BN_ANSI.YA;
				break;
			case BN_UNICODE.RA:
				mainCode = BN_ANSI.RA;
				break;
			case BN_UNICODE.LA:
				mainCode = BN_ANSI.LA;
				break;
			case BN_UNICODE.SHA:
				mainCode = BN_ANSI.SHA;
				break;
			case BN_UNICODE.SSA:
				mainCode = BN_ANSI.SSA;
				break;
			case BN_UNICODE.SA:
				mainCode = BN_ANSI.SA;
				break;
			case BN_UNICODE.HA:
				mainCode = BN_ANSI.HA;
				break;
			case BN_UNICODE.VOWEL_AA:
				mainCode = BN_ANSI.VOWEL_AA;
				break;
			case BN_UNICODE.VOWEL_II:
				mainCode = BN_ANSI.VOWEL_II;
				break;
			case BN_UNICODE.VOWEL_U:
				mainCode = BN_ANSI.VOWEL_U;
				break;
			case BN_UNICODE.VOWEL_UU:
				mainCode = BN_ANSI.VOWEL_UU;
				break;
			case BN_UNICODE.VOWEL_VOCALIC_R:
				mainCode = BN_ANSI.VOWEL_VOCALIC_R;
				break;
			case BN_UNICODE.VOWEL_I:
				mainCode = BN_ANSI.VOWEL_I;
				break;
			case BN_UNICODE.VOWEL_E:
				mainCode = BN_ANSI.VOWEL_E;
				break;
			case BN_UNICODE.VOWEL_AI:
				mainCode = BN_ANSI.VOWEL_AI;
				break;
			case BN_UNICODE.VOWEL_O:
				// O is split into an E sign and an AA sign; the reordering pass later moves the E
				// part before the consonant. KA + VOWEL_O ends as VOWEL_E_START, KA, VOWEL_AA.
				mainCode = BN_ANSI.VOWEL_E;
				vowelEndCode = BN_ANSI.VOWEL_AA;
				break;
			case BN_UNICODE.VOWEL_AU:
				// AU is split the same way, with the AU length mark as its second part.
				mainCode = BN_ANSI.VOWEL_E;
				vowelEndCode = BN_ANSI.AU_LENGTH_MARK;
				break;
			case BN_UNICODE.HASANT:
				mainCode = BN_ANSI.HASANT;
				break;
			case BN_UNICODE.KHANDA_TA:
				// Khanda ta is written with the plain TA code.
				mainCode = BN_ANSI.TA;
				break;
			case BN_UNICODE.AU_LENGTH_MARK:
				mainCode = BN_ANSI.AU_LENGTH_MARK;
				break;
			case BN_UNICODE.RRA:
				mainCode = BN_ANSI.RRA;
				break;
			case BN_UNICODE.RHA:
				mainCode = BN_ANSI.RHA;
				break;
			case BN_UNICODE.YYA:
				mainCode = BN_ANSI.YYA;
				break;
			case BN_UNICODE.DIGIT_0:
				mainCode = BN_ANSI.DIGIT_0;
				break;
			case BN_UNICODE.DIGIT_1:
				mainCode = BN_ANSI.DIGIT_1;
				break;
			case BN_UNICODE.DIGIT_2:
				mainCode = BN_ANSI.DIGIT_2;
				break;
			case BN_UNICODE.DIGIT_3:
				mainCode = BN_ANSI.DIGIT_3;
				break;
			case BN_UNICODE.DIGIT_4:
				mainCode = BN_ANSI.DIGIT_4;
				break;
			case BN_UNICODE.DIGIT_5:
				mainCode = BN_ANSI.DIGIT_5;
				break;
			case BN_UNICODE.DIGIT_6:
				mainCode = BN_ANSI.DIGIT_6;
				break;
			case BN_UNICODE.DIGIT_7:
				mainCode = BN_ANSI.DIGIT_7;
				break;
			case BN_UNICODE.DIGIT_8:
				mainCode = BN_ANSI.DIGIT_8;
				break;
			case BN_UNICODE.DIGIT_9:
				mainCode = BN_ANSI.DIGIT_9;
				break;
			case BN_UNICODE.TAKA:
				mainCode = BN_ANSI.TAKA;
				break;
			case BN_UNICODE.SPACE:
				mainCode = BN_ANSI.SPACE;
				break;
			case BN_UNICODE.EXCLAMATION:
				mainCode = BN_ANSI.EXCLAMATION;
				break;
			case BN_UNICODE.QUOTATION:
				mainCode = BN_ANSI.QUOTATION;
				break;
			case BN_UNICODE.HASH:
				mainCode = BN_ANSI.HASH;
				break;
			case BN_UNICODE.DOLLAR:
				// A dollar sign is written as the TAKA code, the same as the taka sign.
				mainCode = BN_ANSI.TAKA;
				break;
			case BN_UNICODE.PERCENT:
				mainCode = BN_ANSI.PERCENT;
				break;
			case BN_UNICODE.APOSTROPHE:
				mainCode = BN_ANSI.APOSTROPHE;
				break;
			case BN_UNICODE.LEFT_PARENTHESIS:
				mainCode = BN_ANSI.LEFT_PARENTHESIS;
				break;
			case BN_UNICODE.RIGHT_PARENTHESIS:
				mainCode = BN_ANSI.RIGHT_PARENTHESIS;
				break;
			case BN_UNICODE.ASTERISK:
				mainCode = BN_ANSI.ASTERISK;
				break;
			case BN_UNICODE.PLUS:
				mainCode = BN_ANSI.PLUS;
				break;
			case BN_UNICODE.COMMA:
				mainCode = BN_ANSI.COMMA;
				break;
			case BN_UNICODE.HYPHEN_MINUS:
				mainCode = BN_ANSI.HYPHEN_MINUS;
				break;
			case BN_UNICODE.FULL_STOP:
				mainCode = BN_ANSI.DOT;
				break;
			case BN_UNICODE.SLASH:
				mainCode = BN_ANSI.SLASH;
				break;
			case BN_UNICODE.COLON:
				mainCode = BN_ANSI.COLON;
				break;
			case BN_UNICODE.SEMICOLON:
				mainCode = BN_ANSI.SEMICOLON;
				break;
			case BN_UNICODE.LESS_THAN:
				mainCode = BN_ANSI.LESS_THAN;
				break;
			case BN_UNICODE.EQUAL:
				mainCode = BN_ANSI.EQUAL;
				break;
			case BN_UNICODE.GREATER_THAN:
				mainCode = BN_ANSI.GREATER_THAN;
				break;
			case BN_UNICODE.QUESTION:
				mainCode = BN_ANSI.QUESTION;
				break;
			case BN_UNICODE.COMMERCIAL_AT:
				mainCode = BN_ANSI.COMMERCIAL_AT;
				break;
			case BN_UNICODE.LEFT_SQUARE_BRACKET:
				mainCode = BN_ANSI.LEFT_SQUARE_BRACKET;
				break;
			case BN_UNICODE.RIGHT_SQUARE_BRACKET:
				mainCode = BN_ANSI.RIGHT_SQUARE_BRACKET;
				break;
			case BN_UNICODE.UNDERSCORE:
				mainCode = BN_ANSI.UNDERSCORE;
				break;
			case BN_UNICODE.LEFT_CURLY_BRACKET:
				mainCode = BN_ANSI.LEFT_CURLY_BRACKET;
				break;
			case BN_UNICODE.VERTICAL_LINE:
				mainCode = BN_ANSI.VERTICAL_LINE;
				break;
			case BN_UNICODE.RIGHT_CURLY_BRACKET:
				mainCode = BN_ANSI.RIGHT_CURLY_BRACKET;
				break;
			case BN_UNICODE.TILDE:
				mainCode = BN_ANSI.TILDE;
				break;
			case BN_UNICODE.NUKTA:
				// NUKTA emits no code of its own; it replaces the code just emitted, so YA becomes
				// YYA, DDA becomes RRA, DDHA becomes RHA and BA becomes RA. After any other
				// letter, or at the start where nCode1 defaults to SPACE, the nukta is dropped.
				if (nCode1 == BN_ANSI.YA) {
					charsANSI[charsANSI.Count - 1] = BN_ANSI.YYA;
				} else if (nCode1 == BN_ANSI.DDA) {
					charsANSI[charsANSI.Count - 1] = BN_ANSI.RRA;
				} else if (nCode1 == BN_ANSI.DDHA) {
					charsANSI[charsANSI.Count - 1] = BN_ANSI.RHA;
				} else if (nCode1 == BN_ANSI.BA) {
					charsANSI[charsANSI.Count - 1] = BN_ANSI.RA;
				}
				break;
			case BN_UNICODE.DEVANAGARI_DANDA:
				// The Devanagari danda is written as a vertical line.
				mainCode = BN_ANSI.VERTICAL_LINE;
				break;
			}

			if ((BN_UNICODE)currentWord == BN_UNICODE.HASANT) {
				skipNext = true;
			} else {
				skipNext = false;
			}
			// Codes are appended in start, main, end order, so a split vowel lands as two
			// neighbouring codes after its consonant.
			if (vowelStartCode != BN_ANSI.NONE) {
				charsANSI.Add(vowelStartCode);
			}
			if (mainCode != BN_ANSI.NONE) {
				charsANSI.Add(mainCode);
			}
			if (vowelEndCode != BN_ANSI.NONE) {
				charsANSI.Add(vowelEndCode);
			}
		}
		// Conjunct pass: walks left to right and may rewrite slot i - 1, slot i and slots ahead.
		// Because lastChar is read from the list, it already reflects rewrites made on earlier
		// steps.
		for (int i = 0; i < charsANSI.Count; i++) {
			BN_ANSI lastChar = i > 0 ? charsANSI[i - 1] : BN_ANSI.NONE;

			// Logs the whole list on every step while debugPrint is set.
			if (debugPrint) {
				BanglaANSI.PrintANSI(charsANSI);
			}

			if (charsANSI[i] != BN_ANSI.HASANT) {
				// U after GA, SHA or HA merges into one combined code in the consonant's slot;
				// continue skips the hasant logic for this slot.
				if (charsANSI[i] == BN_ANSI.VOWEL_U) {
					if (lastChar == BN_ANSI.GA) {
						charsANSI[i - 1] = BN_ANSI.GA_VOWEL_U;
						charsANSI[i] = BN_ANSI.NONE;
						continue;
					} else if (lastChar == BN_ANSI.SHA) {
						charsANSI[i - 1] = BN_ANSI.SHA_VOWEL_U;
						charsANSI[i] = BN_ANSI.NONE;
						continue;
					} else if (lastChar == BN_ANSI.HA) {
						charsANSI[i - 1] = BN_ANSI.HA_VOWEL_U;
						charsANSI[i] = BN_ANSI.NONE;
						continue;
					}
				}
			} else {
				// RA followed by a hasant becomes a reph: the RA slot is cleared and the hasant
				// slot holds REF, which the output pass moves after the next consonant. No
				// conjunct rule is tried for this hasant.
				if (lastChar == BN_ANSI.RA) {
					charsANSI[i - 1] = BN_ANSI.NONE;
					charsANSI[i] = BN_ANSI.REF;
					continue;
				}
				// Up to three codes of lookahead, NONE past the end, so a pattern near the end
				// simply fails to match instead of indexing past the list.
				BN_ANSI nextChar = i < charsANSI.Count - 1 ? charsANSI[i + 1] : BN_ANSI.NONE;
				BN_ANSI nextChar1 = i < charsANSI.Count - 2 ? charsANSI[i + 2] : BN_ANSI.NONE;
				BN_ANSI nextChar2 = i < charsANSI.Count - 3 ? charsANSI[i + 3] : BN_ANSI.NONE;

				// Number of slots after the hasant to set to NONE once a rule has consumed them.
				int skipCount = 0;
				// Rules form one else-if chain, so the first match wins and the longer patterns
				// are checked first. KA, HASANT, SSA, HASANT, MA becomes KA_HASANT_SSA_HASANT_MA,
				// NONE, NONE, NONE, NONE, with skipCount 3 clearing SSA, the second hasant and MA.
				if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.SSA &&
							nextChar1 == BN_ANSI.HASANT &&
							nextChar2 == BN_ANSI.MA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_SSA_HASANT_MA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 3;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.SSA &&
							nextChar1 == BN_ANSI.HASANT &&
							nextChar2 == BN_ANSI.NA) {
					// KA, HASANT, SSA, HASANT, NA becomes KA_HASANT_SSA, HASANT_NA_SIDE, NONE,
					// NONE, NONE.
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_SSA;
					charsANSI[i] = BN_ANSI.HASANT_NA_SIDE;
					skipCount = 3;
				} else if (nextChar == BN_ANSI.KA &&
							nextChar1 == BN_ANSI.HASANT &&
							nextChar2 == BN_ANSI.RA) {
					// This rule ignores lastChar and comes before the pair rules, so the preceding
					// consonant keeps its own code: SA, HASANT, KA, HASANT, RA becomes SA,
					// HASANT_KA_HASANT_RA, NONE, NONE, NONE.
					charsANSI[i] = BN_ANSI.HASANT_KA_HASANT_RA;
					skipCount = 3;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.TA) {
					// Pair rules share one shape: the consonant slot takes the combined code, the
					// hasant slot is cleared, and skipCount 1 clears the following consonant. KA,
					// HASANT, TA becomes KA_HASANT_TA, NONE, NONE.
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_TA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.RA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_RA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.SA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_SA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.KA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_KA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.SSA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_SSA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.KA &&
							nextChar == BN_ANSI.NA) {
					charsANSI[i - 1] = BN_ANSI.KA_HASANT_NA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.GA &&
							nextChar == BN_ANSI.DA) {
					charsANSI[i - 1] = BN_ANSI.GA_HASANT_DA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.GA &&
							nextChar == BN_ANSI.DHA) {
					charsANSI[i - 1] = BN_ANSI.GA_HASANT_DHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NGA &&
							nextChar == BN_ANSI.KA) {
					charsANSI[i - 1] = BN_ANSI.NGA_HASANT_KA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NGA &&
							nextChar == BN_ANSI.GA) {
					charsANSI[i - 1] = BN_ANSI.NGA_HASANT_GA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.JA &&
							nextChar == BN_ANSI.JA) {
					charsANSI[i - 1] = BN_ANSI.JA_HASANT_JA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.JA &&
														nextChar == BN_ANSI.NYA) {
					charsANSI[i - 1] = BN_ANSI.JA_HASANT_NYA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.JA &&
                    nextChar == BN_ANSI.JHA) {
					charsANSI[i - 1] = BN_ANSI.JA_HASANT_JHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NYA &&
							nextChar == BN_ANSI.CA) {
					charsANSI[i - 1] = BN_ANSI.NYA_HASANT_CA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NYA &&
							nextChar == BN_ANSI.CHA) {
					charsANSI[i - 1] = BN_ANSI.NYA_HASANT_CHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NYA &&
							nextChar == BN_ANSI.JA) {
					charsANSI[i - 1] = BN_ANSI.NYA_HASANT_JA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NYA &&
							nextChar == BN_ANSI.JHA) {
					charsANSI[i - 1] = BN_ANSI.NYA_HASANT_JHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.TTA &&
							nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.TTA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.DDA &&
							nextChar == BN_ANSI.DDA) {
					charsANSI[i - 1] = BN_ANSI.DDA_HASANT_DDA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NNA &&
							nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.NNA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NNA &&
							nextChar == BN_ANSI.TTHA) {
					charsANSI[i - 1] = BN_ANSI.NNA_HASANT_TTHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NNA &&
							nextChar == BN_ANSI.DDA) {
					charsANSI[i - 1] = BN_ANSI.NNA_HASANT_DDA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.TA &&
							nextChar == BN_ANSI.TA) {
					charsANSI[i - 1] = BN_ANSI.TA_HASANT_TA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.TA &&
							nextChar == BN_ANSI.THA) {
					charsANSI[i - 1] = BN_ANSI.TA_HASANT_THA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.TA &&
							nextChar == BN_ANSI.MA) {
					charsANSI[i - 1] = BN_ANSI.TA_HASANT_MA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.TA &&
							nextChar == BN_ANSI.RA) {
					charsANSI[i - 1] = BN_ANSI.TA_HASANT_RA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.DA &&
							nextChar == BN_ANSI.DHA) {
					charsANSI[i - 1] = BN_ANSI.DA_HASANT_DHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.DA &&
							nextChar == BN_ANSI.MA) {
					charsANSI[i - 1] = BN_ANSI.DA_HASANT_MA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.DA &&
							nextChar == BN_ANSI.DA) {
					charsANSI[i - 1] = BN_ANSI.DA_HASANT_DA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.DA &&
							nextChar == BN_ANSI.BA) {
					charsANSI[i - 1] = BN_ANSI.DA_HASANT_BA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NA &&
							nextChar == BN_ANSI.TTHA) {
					charsANSI[i - 1] = BN_ANSI.NNA_HASANT_TTHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NA &&
							nextChar == BN_ANSI.DDA) {
					charsANSI[i - 1] = BN_ANSI.NA_HASANT_DDA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NA &&
                    nextChar == BN_ANSI.DHA) {
					charsANSI[i - 1] = BN_ANSI.NA_HASANT_DHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.NA &&
							nextChar == BN_ANSI.SA) {
					charsANSI[i - 1] = BN_ANSI.NA_HASANT_SA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.PA &&
							nextChar == BN_ANSI.PA) {
					charsANSI[i - 1] = BN_ANSI.PA_HASANT_PA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.PA &&
							nextChar == BN_ANSI.SA) {
					charsANSI[i - 1] = BN_ANSI.PA_HASANT_SA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.PA &&
                    nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.PA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.PA &&
							nextChar == BN_ANSI.TA) {
					charsANSI[i - 1] = BN_ANSI.PA_HASANT_TA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.DA &&
							nextChar == BN_ANSI.JA) {
					charsANSI[i - 1] = BN_ANSI.DA_HASANT_JA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.BA &&
							nextChar == BN_ANSI.DA) {
					charsANSI[i - 1] = BN_ANSI.BA_HASANT_DA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.BA &&
							nextChar == BN_ANSI.DHA) {
					charsANSI[i - 1] = BN_ANSI.BA_HASANT_DHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.BHA &&
							nextChar == BN_ANSI.RA) {
					charsANSI[i - 1] = BN_ANSI.BHA_HASANT_RA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.MA &&
							nextChar == BN_ANSI.NA) {
					charsANSI[i - 1] = BN_ANSI.MA_HASANT_NA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.MA &&
							nextChar == BN_ANSI.PHA) {
					charsANSI[i - 1] = BN_ANSI.MA_HASANT_PHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SSA &&
							nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.SSA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SSA &&
							nextChar == BN_ANSI.TTHA) {
					charsANSI[i - 1] = BN_ANSI.SSA_HASANT_TTHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SA &&
							nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.SA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SA &&
							nextChar == BN_ANSI.PHA) {
					charsANSI[i - 1] = BN_ANSI.SA_HASANT_PHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SA &&
							nextChar == BN_ANSI.KHA) {
					charsANSI[i - 1] = BN_ANSI.SA_HASANT_KHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SA &&
							nextChar == BN_ANSI.NA) {
					charsANSI[i - 1] = BN_ANSI.SA_HASANT_NA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SHA &&
							nextChar == BN_ANSI.CA) {
					charsANSI[i - 1] = BN_ANSI.SHA_HASANT_CA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SHA &&
							nextChar == BN_ANSI.CHA) {
					charsANSI[i - 1] = BN_ANSI.SHA_HASANT_CHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.SHA &&
							nextChar == BN_ANSI.PHA) {
					charsANSI[i - 1] = BN_ANSI.SHA;	// the font has no SHA-PHA glyph: the letters stay as they are
					charsANSI[i] = BN_ANSI.HASANT;
					skipCount = 0;
				} else if (lastChar == BN_ANSI.SHA &&
							nextChar == BN_ANSI.NYA) {
					charsANSI[i - 1] = BN_ANSI.SHA_HASANT_NYA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.LA &&
							nextChar == BN_ANSI.GA) {
					charsANSI[i - 1] = BN_ANSI.LA_HASANT_GA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.LA &&
							nextChar == BN_ANSI.TTA) {
					charsANSI[i - 1] = BN_ANSI.LA_HASANT_TTA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.LA &&
							nextChar == BN_ANSI.KA) {
					charsANSI[i - 1] = BN_ANSI.LA_HASANT_KA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.LA &&
							nextChar == BN_ANSI.PA) {
					charsANSI[i - 1] = BN_ANSI.LA_HASANT_PA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.LA &&
							nextChar == BN_ANSI.PHA) {
					charsANSI[i - 1] = BN_ANSI.LA_HASANT_PHA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.LA &&
							nextChar == BN_ANSI.DDA) {
					charsANSI[i - 1] = BN_ANSI.LA_HASANT_DDA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.HA &&
							nextChar == BN_ANSI.VOCALIC_R) {
					charsANSI[i - 1] = BN_ANSI.HA_HASANT_R;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.HA &&
							nextChar == BN_ANSI.NA) {
					charsANSI[i - 1] = BN_ANSI.HA_HASANT_NA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.HA &&
							nextChar == BN_ANSI.NNA) {
					charsANSI[i - 1] = BN_ANSI.HA_HASANT_NA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.HA &&
							nextChar == BN_ANSI.MA) {
					charsANSI[i - 1] = BN_ANSI.HA_HASANT_MA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (lastChar == BN_ANSI.RRA &&
							nextChar == BN_ANSI.GA) {
					charsANSI[i - 1] = BN_ANSI.RRA_HASANT_GA;
					charsANSI[i] = BN_ANSI.NONE;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.BA) {
					// Used only when no pair rule matched the preceding consonant: that consonant
					// stays and the hasant slot takes the subscript or side form of the next one.
					// GA, HASANT, BA becomes GA, HASANT_BA, NONE.
					charsANSI[i] = BN_ANSI.HASANT_BA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.MA) {
					charsANSI[i] = BN_ANSI.HASANT_MA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.BHA) {
					charsANSI[i] = BN_ANSI.HASANT_BHA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.LA) {
					charsANSI[i] = BN_ANSI.HASANT_LA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.DHA) {
					charsANSI[i] = BN_ANSI.HASANT_DHA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.TA) {
					charsANSI[i] = BN_ANSI.HASANT_TA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.KA) {
					charsANSI[i] = BN_ANSI.HASANT_KA;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.NA) {
					charsANSI[i] = BN_ANSI.HASANT_NA_SIDE;
					skipCount = 1;
				} else if (nextChar == BN_ANSI.YA) {
					charsANSI[i] = BN_ANSI.HASANT_YA;
					skipCount = 1;
				} else if (nextChar1 == BN_ANSI.YA && ansiVowelChars.Contains(nextChar)) {
					// A vowel sign sitting between the hasant and YA is moved to the front:
					// lastChar, HASANT, vowel, YA becomes vowel, lastChar, HASANT_YA, NONE. Slot i
					// + 2 is cleared here directly, so skipCount stays 0.
					charsANSI[i - 1] = nextChar;
					charsANSI[i] = lastChar;
					charsANSI[i + 1] = BN_ANSI.HASANT_YA;
					charsANSI[i + 2] = BN_ANSI.NONE;
				} else if (nextChar == BN_ANSI.RA) {
					// After PHA the RA subform uses the HASANT_RA2 code; every other consonant
					// uses HASANT_RA.
					if (lastChar == BN_ANSI.PHA) {
						charsANSI[i] = BN_ANSI.HASANT_RA2;
					} else {
						charsANSI[i] = BN_ANSI.HASANT_RA;
					}
					skipCount = 1;
				} else if (nextChar1 == BN_ANSI.RA && ansiVowelChars.Contains(nextChar)) {
					// Same reordering as the YA case, with the RA subform chosen by the PHA rule
					// above.
					charsANSI[i - 1] = nextChar;
					charsANSI[i] = lastChar;
					if (lastChar == BN_ANSI.PHA) {
						charsANSI[i + 1] = BN_ANSI.HASANT_RA2;
					} else {
						charsANSI[i + 1] = BN_ANSI.HASANT_RA;
					}
					charsANSI[i + 2] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.NGA) {
					// Last resort for seven consonants: when nothing after the hasant matched, the
					// consonant and hasant become one halant code. After any other consonant the
					// HASANT code is left standing.
					charsANSI[i - 1] = BN_ANSI.NGA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.NNA) {
					charsANSI[i - 1] = BN_ANSI.NNA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.MA) {
					charsANSI[i - 1] = BN_ANSI.MA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.NA) {
					charsANSI[i - 1] = BN_ANSI.NA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.SA) {
					charsANSI[i - 1] = BN_ANSI.SA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.SSA) {
					charsANSI[i - 1] = BN_ANSI.SSA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				} else if (lastChar == BN_ANSI.DA) {
					charsANSI[i - 1] = BN_ANSI.DA_HASANT;
					charsANSI[i] = BN_ANSI.NONE;
				}

				// Clearing the consumed slots makes them read as NONE when the loop reaches them,
				// so a second hasant inside a matched pattern is not processed again. Clearing
				// stops at the end of the list.
				if (skipCount > 0) {
					for (int s = 0; s < skipCount; s++) {
						int skipIndex = i + s + 1;
						if (skipIndex >= charsANSI.Count) {
							break;
						}
						charsANSI[i + s + 1] = BN_ANSI.NONE;
					}
				}
			}
		}

		// Removes placeholders back to front so each RemoveAt shifts only entries that were
		// already visited.
		for (int i = charsANSI.Count - 1; i >= 0; i--) {
			if (charsANSI[i] == BN_ANSI.NONE) {
				charsANSI.RemoveAt(i);
			}
		}

		// Reordering pass: I, E and AI signs come after the consonant in the list but are drawn
		// before it, so each is moved ahead. The loop starts at 1 because a sign at index 0 has
		// nothing to move ahead of.
		for (int i = 1; i < charsANSI.Count; i++) {
			BN_ANSI curChar = charsANSI[i];
			BN_ANSI lastChar = i > 0 ? charsANSI[i - 1] : BN_ANSI.SPACE;
			BN_ANSI lastChar2 = i > 1 ? charsANSI[i - 2] : BN_ANSI.SPACE;
			if (curChar == BN_ANSI.NONE) {
				continue;
			}

			// True when the code before the sign is a subform from ansiComplexNumEndPart and at
			// least two codes precede; the sign then jumps over the consonant and its subform. GA,
			// HASANT_BA, VOWEL_I becomes VOWEL_I, GA, HASANT_BA.
			bool hasComplexNumberAhead = i > 1 && ansiComplexNumEndPart.Contains(lastChar);
			if (curChar == BN_ANSI.VOWEL_I) {
				if (hasComplexNumberAhead) {
					charsANSI[i - 2] = BN_ANSI.VOWEL_I;
					charsANSI[i - 1] = lastChar2;
				} else {
					charsANSI[i - 1] = BN_ANSI.VOWEL_I;
				}
				charsANSI[i] = lastChar;
			} else if (curChar == BN_ANSI.VOWEL_E) {
				// The word-start variant is chosen when the code two places back is SPACE, which
				// is also the default at i == 1. KA, VOWEL_E becomes VOWEL_E_START, KA; X, KA,
				// VOWEL_E becomes VOWEL_E, KA whenever X is not SPACE.
				if (lastChar2 == BN_ANSI.SPACE) {
					if (hasComplexNumberAhead) {
						charsANSI[i - 2] = BN_ANSI.VOWEL_E_START;
						charsANSI[i - 1] = lastChar2;
					} else {
						charsANSI[i - 1] = BN_ANSI.VOWEL_E_START;
					}
				} else {
					if (hasComplexNumberAhead) {
						charsANSI[i - 2] = BN_ANSI.VOWEL_E;
						charsANSI[i - 1] = lastChar2;
					} else {
						charsANSI[i - 1] = BN_ANSI.VOWEL_E;
					}
				}
				charsANSI[i] = lastChar;
			} else if (curChar == BN_ANSI.VOWEL_AI) {
				// AI follows the same start-variant and subform rules as E.
				if (lastChar2 == BN_ANSI.SPACE) {
					if (hasComplexNumberAhead) {
						charsANSI[i - 2] = BN_ANSI.VOWEL_AI_START;
						charsANSI[i - 1] = lastChar2;
					} else {
						charsANSI[i - 1] = BN_ANSI.VOWEL_AI_START;
					}
				} else {
					if (hasComplexNumberAhead) {
						charsANSI[i - 2] = BN_ANSI.VOWEL_AI;
						charsANSI[i - 1] = lastChar2;
					} else {
						charsANSI[i - 1] = BN_ANSI.VOWEL_AI;
					}
				}
				charsANSI[i] = lastChar;
			}
		}

		// Output pass: each remaining code becomes one char whose value is the enum value, apart
		// from SPACE and REF.
		string returnText = string.Empty;
		for (int i = 0; i < charsANSI.Count; i++) {
			BN_ANSI ansiCode = charsANSI[i];
			if (ansiCode == BN_ANSI.NONE) {
				continue;
			}

			// REF is written after the code that follows it. A REF that is the last code emits
			// nothing, because the bounds check fails.
			if (ansiCode == BN_ANSI.REF) {
				if (i < charsANSI.Count - 1) {
					// A vowel sign right after REF is written first and skipped, so that REF swaps
					// with the consonant behind it. RA, HASANT, KA, VOWEL_E reaches this pass as
					// REF, VOWEL_E, KA, because lastChar2 is REF rather than SPACE, and it is
					// written as VOWEL_E, KA, REF.
					if (i < charsANSI.Count - 2 && ansiVowelChars.Contains(charsANSI[i + 1])) {
						returnText += (char)charsANSI[i + 1];
						i++;
					}
					// The swap is written back into the list, and the i++ below steps past the
					// consonant so it is not emitted a second time.
					BN_ANSI nextChar = charsANSI[i + 1];
					charsANSI[i + 1] = ansiCode;
					charsANSI[i] = nextChar;
					returnText += ( char ) charsANSI[ i ];
					returnText += ( char ) charsANSI[ i + 1 ];
					i++;
				}
			} else if (ansiCode == BN_ANSI.SPACE) {
				// SPACE is written as a literal space character instead of casting its code.
				returnText += " ";
			} else {
				// The enum value itself is the output character code.
				returnText += (char)ansiCode;
			}
		}
		return returnText;
	}

	/// <summary>
	/// Replaces each ASCII digit '0' to '9', code 48 + i, with the char of numBangla[i] and leaves
	/// all other characters unchanged, so "15" becomes the Bengali digits one and five.
	/// </summary>
	public static string ASCIItoUnicodeDigits(string strNumber)
	{
		for (int i = 0; i < 10; i++) {
			strNumber = strNumber.Replace((char)(48 + i), (char)numBangla[i]);
		}

		return strNumber;
	}

	/// <summary>
	/// Empty Unity callback; the conversion methods are static and do not depend on this component
	/// being active.
	/// </summary>
	void Start()
	{
	}
}
