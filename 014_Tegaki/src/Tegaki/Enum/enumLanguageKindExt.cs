using System;

namespace Tegaki.Enum
{
    /// <summary>
    /// Maps a language kind to the recognizer's character-set flags and its extra allowed marks.
    /// Each flag is a distinct bit, so adding them equals OR-ing them.
    /// </summary>
    internal static class enumLanguageKindExt
    {

        /// <summary> 全ての獄を取得するかどうか </summary>
        private const UInt16 Dic_All = 1;
        /// <summary> ユーザー辞書 </summary>
        private const UInt16 Dic_Customer = 2;
        /// <summary> ひらがな </summary>
        private const UInt16 Dic_Hiragana = 4;
        /// <summary> カタカナ </summary>
        private const UInt16 Dic_Katakana = 8;
        /// <summary> 漢字 </summary>
        private const UInt16 Dic_Kanji = 16;
        /// <summary> 半角英数字 </summary>
        private const UInt16 Dic_Alphabet = 32;
        /// <summary> 半角数字 </summary>
        private const UInt16 Dic_Numeric = 64;
        /// <summary> 半角記号(!"#$%&'()=~|a etc...) </summary>
        private const UInt16 Dic_Symbol = 128;
        /// <summary> 半角ギリシャ語 </summary>
        private const UInt16 Dic_Greek = 256;
        /// <summary> 全角記号(｛｝［］⊂∋ etc...) </summary>
        private const UInt16 Dic_Punctuation = 512;

        public static UInt16 getSetInt(this enumLanguageKind kind)
        {
            UInt16 rValue = 0;
            // Any kind other than Engrish falls to the all-sets branch.
            if (kind == enumLanguageKind.Engrish)
            {
                rValue += Dic_Alphabet;
                rValue += Dic_Numeric;
                rValue += Dic_Symbol;
                // For Engrish the sum is 32+64+128+512 = 736, which fits in UInt16.
                rValue += Dic_Punctuation;
            }
            else
            {
                // Dic_All alone stands for every set, so no other bit is added.
                rValue += Dic_All;
            }
            return rValue;
        }

        /// <summary>
        /// Extra full-width marks are allowed only for Engrish.
        /// </summary>
        public static string getSetCustomerString(this enumLanguageKind kind)
        {
            if (kind == enumLanguageKind.Engrish)
            {
                return "．，：；？！‘’“”／";
            }
            else
            {
                // Other kinds get an empty string, so no extra marks are added.
                return "";
            }
        }
    }
}
