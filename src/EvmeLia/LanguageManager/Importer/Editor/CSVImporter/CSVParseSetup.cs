using UnityEngine;
using System;
namespace EvmeLia.LanguageManager.Importer.Editor.CSVImporter
{

    /// <summary>
    /// Being a ScriptableObject, the parser settings live as an asset, so inspector edits persist
    /// without touching code.
    /// </summary>
    [Serializable]
    /// <summary>
    /// CSV parse setup holds informations about, where following parse informations can be found
    /// - csv file location
    /// - seperator char (default is comma)
    /// - data location for language information (language identifiers: 'en', 'de', etc.)
    /// - data location for all String data, like en: "Hello World", de: "Hallo Welt", etc.
    /// - also present default setup as instance under resources folder, load via GetSetup()
    /// </summary>
    public class CSVParseSetup : ScriptableObject
    {
        /// <summary>
        /// Comma is a good seperator, as it is mostly used in CSV Files
        /// </summary>
        private const char defaultSeperator = ',';
        /// <summary>
        ///csv setup file name, as it should be located under resources folder, for simple asset loading
        /// </summary>
        private const string setupfileName = "CSVParseSetup";
        /// <summary>
        /// reference to csv file to parse, if provided
        /// </summary>
        [Header("CSV-Data-Parser")]
        [Tooltip("Provide reference to document to parse")]
        public TextAsset CSVFileToParse;
        /// <summary>
        /// seperator char, so parser, knows what defines a new cell in csv file
        /// </summary>
        [Tooltip("Define correct seperator, so csv cells can be detected")]
        public char Seperator = defaultSeperator;

        /// <summary>
        /// The defaults assume identifiers start in row 1, column 2 and keys in row 2, column 1,
        /// which leaves the top-left cell and the first row empty of data.
        /// </summary>
        [Header("Langauge-Parser")]

        /// <summary>
        /// location of "language identifier" cells, like 'de', 'en' whos locatión the parser needs to know
        /// </summary>
        [Tooltip("Provide line number and column, where language identifiers 'de','en', etc. are located.")]
        public DataLocation LanguageIdentifiers = new DataLocation(1, 2);
        /// <summary>
        ///  location of 'String key cells', where string locations begin
        /// </summary>
        [Tooltip("Provide row number and column, where keys for language string values are located")]
        public DataLocation TranslationKeys = new DataLocation(2, 1);// Sheet1 with data startin in A1



        /// <summary>
        /// constructor, the values are provided by the Unity Inspector
        /// </summary>
        public CSVParseSetup()
        {

        }


        /// <summary>
        /// static helper function, to allow easy loading of default setup from resources folder,
        /// <see cref="setupfileName"/>
        /// </summary>
        /// <returns></returns>
        public static CSVParseSetup GetSetup()
        {
            // Resources.Load returns null when no asset named setupfileName sits in a Resources
            // folder, and the caller receives that null unchanged.
            CSVParseSetup setup = Resources.Load<CSVParseSetup>(setupfileName);
            // The loaded asset is shared, so changes made to it in the editor persist on the asset
            // itself.
            return setup;
        }
        /// <summary>
        /// Helper function to allowe selecting parsing a prepared setup file in inspector
        /// </summary>
        public static void SelectSetupAsset()
        {

        }
    }
}
