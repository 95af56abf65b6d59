/*
 * Translates hot keys between a numeric text code of the form "modifier-key" and WPF Key and
 * ModifierKeys values or display text such as "Ctrl+A". Convert(string, out, out) parses the code,
 * and the Key and ModifierKeys overloads format display text. Convert(string) chains the two, and
 * ConvertBack parses display text back into the numeric code. Only Shift, Ctrl or Alt alone, the
 * letters A to Z and F1 to F12 make the trip; anything else leaves Key.None, ModifierKeys.None or
 * an empty part. The class holds no state.
 */
using System;
using System.Windows.Input;

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// Класс для преобразования старого вида горячих клавиш (QUARATOR.View.Designer.ElementsManager.THotKeys)
    /// в горячие клавиши WPF ( System.Windows.Input)
    /// </summary>
    public static class ROldStyleHotKeyConverter
    {

        /// <summary>
        /// Parses a code such as "8-65": the part before the dash is the modifier code and the part
        /// after it the key code, and a code without a dash holds only a key. For example "8-65"
        /// gives ModifierKeys.Control and, since 65 cast to char is 'A', Key.A.
        /// </summary>
        public static void Convert(string hotKey, out Key key, out ModifierKeys modifier) {

            key = Key.None;
            modifier = ModifierKeys.None;

            if (string.IsNullOrEmpty(hotKey))
            {
                return;
            }

            // Both codes stay 0, meaning none, when a part is missing or when the split yields
            // more than two parts, because neither case of the switch below matches then.
            int iStepOne = 0;     
            int iStepTwo = 0;

            string[] values = hotKey.Split('-');      

            if( ! (1 == values.Length && (string) values.GetValue(0) == string.Empty))
            {
                if (values.Length > 0)
                {
                    switch (values.Length)
                    {
                        case 2:                    
                            // int.Parse throws FormatException on a non-numeric part, so callers
                            // must pass digits only.
                            iStepOne = int.Parse(values[0]);
                            iStepTwo = int.Parse(values[1]);
                            break;
                        case 1:                    
                            iStepTwo = int.Parse(values[0]);
                            break;                    
                    }
                    if (0 < iStepOne)
                    {
                        // Only 4, 8 and 10 map to a modifier; any other code leaves
                        // ModifierKeys.None.
                        switch (iStepOne)
                        {
                            case 4:
                                modifier = ModifierKeys.Shift;
                                break;
                            case 8:
                                modifier = ModifierKeys.Control;
                                break;
                            case 10:
                                modifier = ModifierKeys.Alt;
                                break;
                            default:
                                break;
                        }
                    }
                    if (0 < iStepTwo)
                    {
                        // Codes 65 to 90 are cast to the characters 'A' to 'Z' and handed to
                        // KeyConverter as a one-letter string.
                        if ((64 < iStepTwo) && (iStepTwo < 91))
                        {
                            KeyConverter converter = new KeyConverter();
                            key = (Key) converter.ConvertFromString(((char) iStepTwo).ToString());
                        }
                        else if ((111 < iStepTwo) && (iStepTwo < 124))
                        {
                            // Codes 112 to 123 become a Key by subtracting 22 from the number.
                            // ConvertBack adds the same 22 for Key values 90 to 101, so the two
                            // stay in step. Other codes leave Key.None.
                            const int value = 22;
                            key = (Key) (iStepTwo - value);
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Parses a key name with KeyConverter; null or empty text gives Key.None, and any other
        /// text goes straight to the converter.
        /// </summary>
        public static void Convert(string strKey, out Key key) {

            key = Key.None;

            if (string.IsNullOrEmpty(strKey))
            {
                return;
            }

            var converter = new KeyConverter();
            key = (Key)converter.ConvertFromString(strKey);
        }

        /// <summary>
        /// Formats a lone key as display text: letters through KeyConverter, F1 to F12 through the
        /// switch, and every other key, Key.None included, as an empty string.
        /// </summary>
        public static string Convert(Key key) {

            string strKey = string.Empty;
            string strHotKey = string.Empty;

            if (Key.None == key)
            {
                return strKey;
            }

            if (Key.A <= key && Key.Z >= key)
            {
                var converter = new KeyConverter();
                strHotKey = converter.ConvertToString(key);
            }
            else if (Key.F1 <= key && Key.F12 >= key)
            {
                switch (key)
                {
                    case Key.F1:
                        strHotKey = "F1";
                        break;
                    case Key.F2:
                        strHotKey = "F2";
                        break;
                    case Key.F3:
                        strHotKey = "F3";
                        break;
                    case Key.F4:
                        strHotKey = "F4";
                        break;
                    case Key.F5:
                        strHotKey = "F5";
                        break;
                    case Key.F6:
                        strHotKey = "F6";
                        break;
                    case Key.F7:
                        strHotKey = "F7";
                        break;
                    case Key.F8:
                        strHotKey = "F8";
                        break;
                    case Key.F9:
                        strHotKey = "F9";
                        break;
                    case Key.F10:
                        strHotKey = "F10";
                        break;
                    case Key.F11:
                        strHotKey = "F11";
                        break;
                    case Key.F12:
                        strHotKey = "F12";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                return string.Empty;
            }

            return strHotKey;
        }

        /// <summary>
        /// Names a single modifier; None and combined flags such as Control|Shift match no case and
        /// give an empty string.
        /// </summary>
        public static string Convert(ModifierKeys modifier) {

            string strHotKey = string.Empty;

            switch (modifier)
            {
                case ModifierKeys.Shift:
                    strHotKey = "Shift";
                    break;
                case ModifierKeys.Control:
                    strHotKey = "Ctrl";
                    break;
                case ModifierKeys.Alt:
                    strHotKey = "Alt";
                    break;
            }

            return strHotKey;
        }

        /// <summary>
        /// Builds "Modifier+Key" text, e.g. Control with Key.A gives "Ctrl+A". Both parts are
        /// required: a missing key or modifier, or a key outside A to Z and F1 to F12, yields an
        /// empty string.
        /// </summary>
        public static string Convert(Key key, ModifierKeys modifier) {

            string strHotKey = string.Empty;
            string strKey = string.Empty;
            string strModifier = string.Empty;

            if (Key.None == key || ModifierKeys.None == modifier)
            {
                return strHotKey;
            }

            if (Key.A <= key && Key.Z >= key)
            {
                var converter = new KeyConverter();
                strKey = converter.ConvertToString(key);
            }
            else if (Key.F1 <= key && Key.F12 >= key)
            {
                switch (key)
                {
                    case Key.F1:
                        strKey = "F1";
                        break;
                    case Key.F2:
                        strKey = "F2";
                        break;
                    case Key.F3:
                        strKey = "F3";
                        break;
                    case Key.F4:
                        strKey = "F4";
                        break;
                    case Key.F5:
                        strKey = "F5";
                        break;
                    case Key.F6:
                        strKey = "F6";
                        break;
                    case Key.F7:
                        strKey = "F7";
                        break;
                    case Key.F8:
                        strKey = "F8";
                        break;
                    case Key.F9:
                        strKey = "F9";
                        break;
                    case Key.F10:
                        strKey = "F10";
                        break;
                    case Key.F11:
                        strKey = "F11";
                        break;
                    case Key.F12:
                        strKey = "F12";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                return string.Empty;
            }

            switch (modifier)
            {
                case ModifierKeys.Shift:
                    strModifier = "Shift";
                    break;
                case ModifierKeys.Control:
                    strModifier = "Ctrl";
                    break;
                case ModifierKeys.Alt:
                    strModifier = "Alt";
                    break;
                default: break;
            }

            strHotKey = $"{strModifier}+{strKey}";

            return strHotKey;
        }

        /// <summary>
        /// Turns a numeric code straight into display text by chaining the two conversions, e.g.
        /// "10-65" becomes "Alt+A". A code with no modifier part, such as "65", ends as an empty
        /// string because the formatter needs both parts.
        /// </summary>
        public static string Convert(string hotKey) {

            string strHotKey = string.Empty;
            Key key;
            ModifierKeys modifier;
            Convert(hotKey, out key, out modifier);
            strHotKey = Convert(key, modifier);

            return strHotKey;
        }      
        /// <summary>
        /// Turns display text back into the numeric code. For example "Ctrl+A" splits into "Ctrl"
        /// and "A", which give "8" for the modifier and 65 for the letter, so the method returns
        /// "8-65".
        /// </summary>
        public static string ConvertBack(string hotKey) {
            if (string.Empty == hotKey || null == hotKey)
            {
                return string.Empty;
            }

            // Text with more than two '+' parts matches neither case, so both parts stay empty and
            // the result is just "-".
            string[] values = hotKey.Split('+');
            string strStepOne = string.Empty;
            string strStepTwo = string.Empty;
            string strHotKey = string.Empty;
            string strKey = string.Empty;

            if (!(1 == values.Length && (string)values.GetValue(0) == string.Empty))
            {
                if (values.Length > 0)
                {
                    switch (values.Length)
                    {
                        case 2:
                            strStepOne = values[0];
                            strStepTwo = values[1];
                            break;
                        case 1:
                            strStepTwo = values[0];
                            break;
                    }
                    if (string.Empty != strStepOne)
                    {                     
                            switch (strStepOne)
                            {
                                case "Shift":
                                    strHotKey = "4";
                                    break;
                                case "Ctrl":
                                    strHotKey = "8";
                                    break;
                                case "Alt":
                                    strHotKey = "10";
                                    break;
                            };                     
                    }
                    // A key named "None" is skipped like an empty one.
                    if (string.Empty != strStepTwo && strStepTwo != "None")
                    {
                        
                        var converter = new KeyConverter();
                        int iStepTwo = 0;
                        var converterIs = false;
                        try
                        {
                            // A one-character key is read as its character code, and longer names
                            // are parsed by KeyConverter. converterIs records which path gave the
                            // number, because a letter code and a Key value can fall in the same
                            // numeric range.
                            if (strStepTwo.Length == 1)
                            {
                                iStepTwo = char.Parse(strStepTwo);
                            }
                            else
                            {
                            converterIs = true;
                            iStepTwo = (int) converter.ConvertFrom(strStepTwo);
                            }
                            
                        }
                        catch
                        {
                            converterIs = true;
                            iStepTwo = (int)converter.ConvertFrom(strStepTwo);
                        }

                        // Only the one-character path yields a letter code from 65 to 90, written
                        // out as that number.
                        if ((64 < iStepTwo) && (iStepTwo < 91) && !converterIs)
                        {                          
                            strKey = iStepTwo.ToString();
                        }
                        else if ((89 < iStepTwo) && (iStepTwo < 102))
                        {
                            // A Key value from 90 to 101 gets 22 added, which undoes the
                            // subtraction in Convert(string, out Key, out ModifierKeys); e.g. 94
                            // becomes "116". Other keys leave the key part empty.
                            if (converterIs)
                            {
                                const int value = 22;
                                strKey = (iStepTwo + value).ToString();
                            }
                        }
                    }
                }
            }
            // The dash is always written, so text with only a key, such as "A", gives "-65".
            return strHotKey + "-" + strKey;
        }
    }
}
