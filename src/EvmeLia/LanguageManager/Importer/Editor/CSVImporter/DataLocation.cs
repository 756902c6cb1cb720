using System;
using UnityEngine;
namespace EvmeLia.LanguageManager.Importer.Editor.CSVImporter
{
    /// <summary>
    /// Data location holds informations about where data can be found in CSV File
    /// </summary>
    [Serializable]
    public class DataLocation
    {
        /// <summary>
        /// row where data begins
        /// </summary>
        [Tooltip("row where data starts")]
        public int rowNr = 0;
        /// <summary>
        /// colum where data begins
        /// </summary>
        [Tooltip("column where data starts")]
        public int columnNr = 0;


        /// <summary>
        /// helper construcotr to allow creation of DataLocations via providing row and column ID
        /// so DataLocation(X,Y) means row X and col Y
        /// so the same as in mosty languages, like [X+1,Y+1]
        /// </summary>
        /// <param name="rowNr">row number, index from 0</param>
        /// <param name="columnNr">column number,index from 0</param>
        public DataLocation(int rowNr, int columnNr)
        {
            // Both indices are zero-based, so new DataLocation(1, 2) points at the second row and
            // the third column.
            this.rowNr = rowNr;
            // No bounds check is done here; negative values are stored as given and are only
            // caught by whatever reads the location.
            this.columnNr = columnNr;
        }
    }

}
