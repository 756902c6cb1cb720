using System.Collections.Generic;
using UnityEngine;
namespace EvmeLia.LanguageManager
{
    /// <summary>
    /// Language data object, is basically a dictionary,  'string key' to 'multiple language identifier orientated language strings'
    /// so
    /// "myphrase" -> {en: "Hello World", de: "Hallo Welt", fr:"Salut tout le monde"}
    /// </summary>
    public class LanguageData
    {
        /// <summary>
        /// called 'key' , as it is a 'key', to find associated 'value' (language dependent string) 
        /// </summary>
        public string Key;
        /// <summary>
        /// language identifier as key, and actual string as value in dictionary
        /// so
        /// "de" -> german phrase as string
        /// "en" -> english phrase as string
        /// </summary>
        public Dictionary<string, string> Data;
    }


}
