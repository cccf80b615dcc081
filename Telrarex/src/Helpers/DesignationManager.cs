/*
 * Produces successive designations for drawing labels: either letters in alphabet order, with some
 * letters left out, or incrementing numbers, each behind an optional common prefix taken from a
 * designation already in use. DesignationManager is a single shared instance holding two
 * independent TextIncrementHelper objects, exposed as ViewSectionDesignations and
 * MarkDesignations. Each helper keeps a stack of the letters still to hand out, a one-item
 * reservation in mCachedValue, and a repeat count that doubles letters once the alphabet has
 * wrapped. UpdateDesignationsBegining seeds a helper, GetNextDesignation hands out the next value,
 * and ClearReservation or FreeReservation settle the reservation afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Helpers {
        public sealed class DesignationManager {
            public class TextIncrementHelper {
                private const char START_CHAR_UPPER_RU = 'А'; //AutoCAD не сработает, если символ указывается '/u0410', '\u0410' etc.
                private const char END_CHAR_UPPER_RU   = 'Я';
                private const char START_CHAR_LOWER_RU = 'а';
                private const char END_CHAR_LOWER_RU   = 'я';
                private const char START_CHAR_UPPER_EN = 'A';
                private const char END_CHAR_UPPER_EN   = 'Z';
                private const char START_CHAR_LOWER_EN = 'a';
                private const char END_CHAR_LOWER_EN   = 'z';
                private const char START_CHAR_ARABLE_NUMERALS = '0';
                private const char END_CHAR_ARABLE_NUMERALS   = '9';
                /// <summary>
                /// Each list runs from the alphabet's last allowed letter down to its first. For
                /// example, LatinUpper starts with Y because Z is excluded. Index 0 therefore marks
                /// the alphabet's end and index Count-1 its start.
                /// </summary>
                private List<string> CyrillicUpper;
                private List<string> CyrillicLower;
                private List<string> LatinUpper;
                private List<string> LatinLower;

                /// <summary>
                /// алфавит (формат) обозначений видовых ракурсов
                /// </summary>
                private Stack<string> mTitlesPool;
                // количество удвоений пула обозначений, начиная с 'А', т.е.:
                // если после 'Я': 0 - 'А', 1 - 'АА', 2 - 'ААА' и т.д.
                const int DO_NOT_REPEAT = 0;
                /// <summary>
                /// Number of extra copies of a letter that GetNextDesignation appends, so 1 turns A
                /// into AA. It grows in reserveNext when the sequence wraps from the alphabet's end
                /// back to its first letter, and UpdateDesignationsBegining resets it from a used
                /// designation.
                /// </summary>
                private int mRepeatCount;
                /// <summary>
                /// Set when the alphabet's last letter is reserved and consumed when the first
                /// letter is reserved next; that pairing is what raises mRepeatCount.
                /// </summary>
                private bool mAlphabetEndReached;

                /// <summary>
                /// Walks from end down to start, so the list comes out in descending order, and
                /// leaves out excluded letters.
                /// </summary>
                private static List<String> initCharsRange(char start, char end)
                {
                    var l = new List<String>();
                    for (char c = end; c >= start; c--)
                    {
                        if (isNameApproved(c))
                        {
                            l.Add(c.ToString());
                        }
                    }
                    return l;
                }

                /// <summary>
                /// ранее определённое, следующее в последовательности обозначение
                /// </summary>
                private string mCachedValue = "";
                /// <summary>
                /// Text before the trailing letters or digits of the designation given to
                /// UpdateDesignationsBegining, added only at the end of GetNextDesignation. For
                /// "A-12" it is "A-".
                /// </summary>
                private string mCommonPrefix = string.Empty;

                /// <summary>
                /// The stack starts with the whole uppercase Cyrillic alphabet, because an empty
                /// base falls back to it in locateSignsPool.
                /// </summary>
                public TextIncrementHelper()
                {
                    CyrillicUpper = initCharsRange(START_CHAR_UPPER_RU, END_CHAR_UPPER_RU);
                    CyrillicLower = initCharsRange(START_CHAR_LOWER_RU, END_CHAR_LOWER_RU);
                    LatinUpper    = initCharsRange(START_CHAR_UPPER_EN, END_CHAR_UPPER_EN);
                    LatinLower    = initCharsRange(START_CHAR_LOWER_EN, END_CHAR_LOWER_EN);
                    mTitlesPool   = new Stack<string>();
                    initTitlesPool(string.Empty);
                }

                /// <summary>
                /// Определяет к какому алфавиту относится последний знак обозначения
                /// </summary>
                /// <param name="bySign">обозначение</param>
                /// <returns>Алфавит, к которому относится последний знак обозначения</returns>
                private List<string> locateSignsPool(string bySign) 
                {
                    // Digits, an empty string and any character missing from the other three lists
                    // all fall back to uppercase Cyrillic.
                    List<string> alphabet = CyrillicUpper;
                    if (bySign.Length > 0)
                    {
                        string checkThisSign = bySign[bySign.Length - 1].ToString();
                        if (LatinLower.Contains(checkThisSign))
                        {
                            alphabet = LatinLower;
                        }
                        else if (LatinUpper.Contains(checkThisSign))
                        {
                            alphabet = LatinUpper;
                        }
                        else if (CyrillicLower.Contains(checkThisSign))
                        {
                            alphabet = CyrillicLower;
                        }
                    }
                    // A copy is returned so that callers can trim it with RemoveRange without
                    // changing the shared alphabet.
                    return new List<string>(alphabet);
                }


                /// <summary>
                /// Формирует пул обозначений, для того чтобы знать, какой знак будет следующим
                /// </summary>
                /// <param name="strLastUsedSign">Последний знак обозначения</param>
                private void initTitlesPool(string strLastUsedSign)
                {
                    // A number has no letter pool, so the stack is left as it is and numbering
                    // goes through incrementNumber instead.
                    if (isDigitsOnly(strLastUsedSign))
                    {
                        return;
                    }

                    var signPool = locateSignsPool(strLastUsedSign);
                    if (!strLastUsedSign.Equals(string.Empty))
                    {
                        string sign = strLastUsedSign[strLastUsedSign.Length - 1].ToString();
                        if (signPool.Contains(sign))
                        {
                            int signPosition = signPool.IndexOf(sign);
                            if (signPosition != 0)
                            {
                                if (!mCachedValue.Equals(string.Empty))
                                {
                                    mCachedValue = (signPosition < (signPool.Count - 1)) ? signPool[signPosition + 1] : mCachedValue = "";
                                }
                                // Index 0, the alphabet's last letter, skips this step, so the
                                // full alphabet is pushed and the sequence wraps. Otherwise,
                                // because the list is descending, removing from the sign's index
                                // to the end drops the sign and every letter before it. For C in
                                // LatinUpper, the entries C, B and A go, and D comes out next.
                                signPool.RemoveRange(signPosition, signPool.Count - signPosition);
                            }
                        }                        
                    }
                    mTitlesPool.Clear();
                    addCharsToPool(signPool);
                }

                private void addCharsToPool(List<string> alphabet)
                {
                    // Pushing in descending list order leaves the first remaining letter on top,
                    // so successive Pop calls yield letters in ascending order.
                    foreach (string s in alphabet)
                    {
                        if (isNameApproved(s[0]))
                        {
                            mTitlesPool.Push(s);
                        }
                    }
                }

                /// <summary>
                /// Only an empty stack is rebuilt, from strBase. The letters then restart after
                /// that base, or from the first letter when the base is the alphabet's last letter.
                /// </summary>
                private void EnsurePoolInitiated(string strBase)
                {
                    if (mTitlesPool.Count == 0)
                    {
                        initTitlesPool(strBase);
                    }
                }
                /// <summary>
                /// Устанавливает обозначение, следующее после использованного
                /// </summary>
                /// <param name="useThis">обозначение после которого нужно определить следующее (обычно — последнее из указанных)</param>
                private string reserveNext(string useThis)
                {
                    EnsurePoolInitiated(useThis);
                    if (isDigitsOnly(useThis))
                    {
                        // For a number the reservation is simply the next value, so "12" reserves
                        // "13".
                        mCachedValue = incrementNumber(useThis);
                    }
                    else
                    {
                        mCachedValue = (useThis.Equals(string.Empty)) ? mTitlesPool.Peek() : useThis;
                        var signPool = locateSignsPool(mCachedValue);
                        // LastIndexOf gives 0 only for the alphabet's last letter. A multi-letter
                        // value such as "AA" is not found and gives -1, so it neither sets nor
                        // consumes the end flag.
                        if (signPool.LastIndexOf(mCachedValue) == 0)
                        {
                            mAlphabetEndReached = true;
                        }
                        else 
                        {
                            if (signPool.Count != 0)
                            {
                                int signPoolLast = signPool.Count - 1;
                                int mTitlesPoolPosition = signPool.LastIndexOf(mCachedValue);
                                // Reached when the first letter is reserved right after the last
                                // one. The first letter is appended mRepeatCount times and the
                                // count then grows by one, so every such wrap adds one more copy
                                // in GetNextDesignation.
                                if (mTitlesPoolPosition == signPoolLast && mAlphabetEndReached)
                                {
                                    if (!isDigitsOnly(mCachedValue))
                                    {
                                        for (int i = 0; i < mRepeatCount; i++)
                                        {
                                            mCachedValue += signPool[signPoolLast];
                                        }
                                    }
                                    mAlphabetEndReached = false;
                                    mRepeatCount++;
                                }
                            }
                        }
                    }
                    return mCachedValue;
                }

                private string getNextTitle()
                {
                    // Popping also drops any reservation, so the returned letter is no longer
                    // held. An empty stack is first rebuilt from the current reservation.
                    EnsurePoolInitiated(mCachedValue);
                    mCachedValue = "";
                    return mTitlesPool.Pop();
                }

                /// <summary>
                /// Returns the reserved value if there is one, otherwise the next popped letter. An
                /// entity with a non-zero handle, as one already in a database has, commits the
                /// value: letters drop the reservation and numbers advance it. With a zero handle
                /// the value stays reserved, so repeated calls return the same designation until it
                /// is committed or freed.
                /// </summary>
                public string GetNextDesignation(Entity ent)
                {
                    string outcome;
                    bool haveReserved = haveReservation();
                    if (haveReserved)
                    {
                        outcome = mCachedValue;
                    }
                    else
                    {
                        outcome = getNextTitle();
                    }
                    string lastSignNumber = getLastCharOrNumber(outcome);
                    if (ent.ObjectId.Handle.Value != 0)
                    {
                        ClearReservation();
                    }
                    else if (!haveReserved)
                    {
                        reserveNext(lastSignNumber);
                    }
                    string sLastSign = outcome;
                    // Letters are rebuilt from their first character plus mRepeatCount copies.
                    // With a count of 2, both "C" and "CC" come out as "CCC". Numbers pass through
                    // unchanged.
                    if (!isDigitsOnly(lastSignNumber))
                    {
                        string repeatable = outcome[0].ToString();
                        if (sLastSign.Length > 1)
                        {
                            sLastSign = repeatable;
                        }
                        for (int i = 0; i < mRepeatCount; i++)
                        {
                            sLastSign += repeatable;
                        }
                    }
                    sLastSign = mCommonPrefix + sLastSign;
                    return sLastSign;
                }

                /// <summary>
                /// A reserved number is replaced by the next one, so "13" becomes "14"; a reserved
                /// letter is simply emptied.
                /// </summary>
                public void ClearReservation()
                {
                    if (isDigitsOnly(mCachedValue))
                    {
                        reserveNext(mCachedValue);
                    }
                    else
                    {
                        mCachedValue = string.Empty;
                    }
                }

                /// <summary>
                /// Gives an unused letter back by putting it on top of the stack, unless it is
                /// already there, so the next call hands it out again. A reserved number is kept,
                /// since it is still next in line.
                /// </summary>
                public void FreeReservation()
                {
                    if (haveReservation())
                    {
                        if (!isDigitsOnly(mCachedValue))
                        {
                            if (!mTitlesPool.Contains(mCachedValue))
                            {
                                mTitlesPool.Push(mCachedValue);
                            }
                            ClearReservation();
                        }
                    }
                }

                /// <summary>
                /// Проверяет, установлен ли заранее символ обозначения, который должен быть использован
                /// </summary>
                /// <returns>true, если в ожидании символ обозначения, в противном случае false</returns>
                private bool haveReservation()
                {
                    return mCachedValue.Length != 0;
                }

                /// <summary>
                /// True only when the last character sits at index 0 of its descending alphabet.
                /// Digits are looked up in uppercase Cyrillic, are not found there, and give false.
                /// </summary>
                private bool isLastInAlphabet(string strSign)
                {
                    if (!strSign.Equals(string.Empty))
                    {
                        int iPos = locateSignsPool(strSign).LastIndexOf(strSign[strSign.Length - 1].ToString());
                        return iPos == 0;
                    }
                    return false;
                }

                /// <summary>
                /// Realigns the sequence with a designation already in use; an empty string changes
                /// nothing. For "A-12", the prefix becomes "A-", the repeat count 0, and "13" is
                /// reserved. For "BB", the prefix is empty, the repeat count is 1, and the stack is
                /// rebuilt to start after B with C reserved, so the next designation is "CC".
                /// </summary>
                public void UpdateDesignationsBegining(string strUsed)
                {
                    if (!strUsed.Equals(string.Empty))
                    {
                        string lastSignNumber = getLastCharOrNumber(strUsed);
                        initTitlesPool(lastSignNumber);
                        
                        int signLength = lastSignNumber.Length;
                        if (signLength < strUsed.Length)
                        {
                            mCommonPrefix = strUsed.Substring(0, strUsed.Length - signLength);
                        }
                        else
                        {
                            mCommonPrefix = string.Empty;
                        }

                        if (isDigitsOnly(lastSignNumber))
                        {
                            mRepeatCount = 0;
                            reserveNext(lastSignNumber);
                        }
                        else
                        {
                            bool alphabetEnd = isLastInAlphabet(lastSignNumber);
                            // A single letter that is not the alphabet's last gets no repetition.
                            // Otherwise the count is the run length minus one, so "YY" gives 1.
                            if (signLength <= 1 && !alphabetEnd)
                            {
                                mRepeatCount = DO_NOT_REPEAT;
                            }
                            else
                            {
                                mRepeatCount = signLength - 1;
                            }
                            // getNextTitle pops the letter after the used one, and reserveNext
                            // holds it so that the first GetNextDesignation returns it.
                            reserveNext(getNextTitle());
                        }
                    }
                }
                /// <summary>
                /// Возвращает строку с числом или знаком, которыми заканчивается обозначение
                /// </summary>
                /// <param name="strFrom">обозначение</param>
                /// <returns>возвращает, если название состоит из символов (кроме цифр), то все повторяющиеся символы (напр., для "ЗЗЗ" возвращает "ЗЗЗ") и для номера (напр., "ЗЗЗ_124" возвращ. "124")</returns>
                private string getLastCharOrNumber(string strFrom)
                {
                    string lastCharOrNumber = string.Empty;
                    if (!strFrom.Equals(string.Empty))
                    {
                        int position = strFrom.Length;
                        while (position > 0)
                        {
                            //// get number backward
                            position--;
                            char sign = strFrom[position];
                            if (!isNumber(sign))
                            {
                                break;
                            }
                            lastCharOrNumber = sign.ToString() + lastCharOrNumber;
                        }
                        // The letter run is taken only when the string does not end in a digit. It
                        // is the last character plus every equal character directly before it, so
                        // "ABB" yields "BB" and "A-B" yields "B".
                        if (lastCharOrNumber.Equals(string.Empty))
                        {
                            position = strFrom.Length;
                            do
                            {
                                //// determine which char is preceding
                                position--;
                                char sign = strFrom[position];
                                if (lastCharOrNumber.Equals(string.Empty))
                                {
                                    lastCharOrNumber = lastCharOrNumber + sign.ToString();
                                }
                                else
                                {
                                    if (!lastCharOrNumber[0].Equals(sign))
                                    {
                                        break;
                                    }
                                    lastCharOrNumber = lastCharOrNumber + sign.ToString();
                                }

                            } while (position > 0);
                        }
                    }
                    return lastCharOrNumber;
                }

                /// <summary>
                /// An empty string counts as not numeric, which sends empty bases down the letter
                /// paths. Only ASCII 0 to 9 count as digits.
                /// </summary>
                private bool isDigitsOnly(string str)
                {
                    if (str.Equals(string.Empty))
                    {
                        return false;
                    }
                    foreach (char c in str)
                    {
                        if (!isNumber(c))
                        {
                            return false;
                        }
                    }
                    return true;
                }

                /// <summary>
                /// The value is parsed as int, so leading zeros are lost ("007" gives "8"). A digit
                /// run beyond the int range makes int.Parse throw OverflowException. Empty input
                /// yields "0".
                /// </summary>
                private string incrementNumber(string strNumber)
                {
                    string returnValue = "0";
                    if (!strNumber.Equals(string.Empty))
                    {
                        int thisNumber = int.Parse(strNumber);
                        returnValue = string.Format("{0}", ++thisNumber);
                    }
                    return returnValue;
                }

                private bool isNumber(char sign)
                {
                    return sign >= START_CHAR_ARABLE_NUMERALS && sign <= END_CHAR_ARABLE_NUMERALS;
                }
            }

            /// <summary>
            /// Letters left out of every alphabet list and stripped by ExcludeDisallowedChars.
            /// </summary>
            private const string EXCLUDED_DESIGNATIONS = "ЁЗЙОХЦЧЩЪЫЬёзйохцчщъыьIOZoiz";

            /// <summary>
            /// Private, so the only instance is mThis, created when the type is initialized.
            /// </summary>
            private DesignationManager() {
                mVSHelper = new TextIncrementHelper();
                mVSMarkHelper = new TextIncrementHelper();
            }

            private static readonly DesignationManager mThis = new DesignationManager();

            public static DesignationManager Instance
            {
                get { return mThis; }
            }
            public static TextIncrementHelper ViewSectionDesignations
            {
                get { return Instance.mVSHelper; }
            }

            public static TextIncrementHelper MarkDesignations
            {
                get { return Instance.mVSMarkHelper; }
            }

            /// <summary>
            /// Separate helpers, so ViewSectionDesignations and MarkDesignations each keep their
            /// own stack, reservation, prefix and repeat count.
            /// </summary>
            private TextIncrementHelper mVSHelper;
            private TextIncrementHelper mVSMarkHelper;

            private static bool isNameApproved(char sign)
            {
                return !EXCLUDED_DESIGNATIONS.Contains(sign);
            }

            /// <summary>
            /// Keeps every character except the excluded ones, in order, so "AZ1" becomes "A1".
            /// </summary>
            public static string ExcludeDisallowedChars(string strFrom)
            {
                string outcome = string.Empty;
                foreach (char sign in strFrom)
                {
                    if (isNameApproved(sign))
                    {
                        outcome = outcome + sign.ToString();
                    }
                }
                return outcome;
            }

        }
    
}
