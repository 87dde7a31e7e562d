/*
 * Saves and loads SearchParameters as XML files using XmlSerializer. Errors while saving are all
 * swallowed, and a file that can be opened but not deserialized loads as null.
 */
using System;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Framework;
using System.IO;
using System.Xml.Serialization;

namespace Connectivity.Explorer.Document.Services
{
    public class SearchParamHelper
    {
        public SearchParamHelper()
        {
        }

        /// <summary>
        /// File.Create overwrites any existing file. Every exception is caught, so a failed save
        /// gives no signal to the caller.
        /// </summary>
        public void SaveSearch(string filename, SearchParameters searchParams)
        {
            try
            {
                using (Stream fs = File.Create(filename))
                {
                    SearchParameters searchParamsStore = searchParams;
                    XmlSerializer xml = new XmlSerializer(searchParamsStore.GetType());
                    xml.Serialize(fs, searchParamsStore);
                    fs.Close();
                }
            }
            catch (UnauthorizedAccessException)
            {//File read only, we can ignore this error
            }
            catch (Exception)
            {//other exceptions
            }
        }

        /// <summary>
        /// File.Open sits outside the try, so a missing or unopenable file throws to the caller.
        /// Only a deserialization failure is turned into a null result.
        /// </summary>
        public SearchParameters ReadAllRecentSearchFromFile(string filename)
        {
            SearchParameters retParams = null;
            using (Stream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    XmlSerializer xml = new XmlSerializer(typeof(SearchParameters));
                    retParams = (SearchParameters)xml.Deserialize(fs);
                    fs.Close();
                }
                catch (Exception)
                {//file locked... just ignore it.
                    fs.Close();
                }
            }
            return retParams;
        }
    }
}
