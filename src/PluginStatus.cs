/*
 * Holds the outcome of a plugin step for one file: its name, a success or failure code and a
 * message. Equality compares all three fields, and the hash mixes name, message and code so it
 * agrees with that.
 */
using System;

namespace Connectivity.Explorer.Document
{
    public class PluginStatus
    {
        #region De/Constructors

        public PluginStatus(string fileName, PluginStatusCode statusCode, string msg)
        {
            m_fileName = fileName;
            m_code = statusCode;
            m_msg = msg;
        }

        #endregion

        #region Public Properties

        public virtual string Message
        {
            set { m_msg = value; }
            get { return m_msg; }
        }

        public PluginStatusCode StatusCode
        {
            get { return m_code; }
            set { m_code = value; }
        }

        public bool Success
        {
            // Only SUCCEED counts as success.
            get { return (m_code == PluginStatusCode.SUCCEED); }
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        #region Object Overrides

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            PluginStatus that = obj as PluginStatus;
            if (that == null)
                return false;

            return ((m_code == that.m_code) &&
                    (m_fileName == that.m_fileName) &&
                    (m_msg == that.m_msg));
        }

        public override int GetHashCode()
        {
            int fileNameHashCode = (m_fileName == null ? 0 : m_fileName.GetHashCode()); 
            int messageHashCode = (m_msg == null ? 0 : m_msg.GetHashCode()); 
            int xorHashCodes = fileNameHashCode ^ messageHashCode;

            // Name and message hashes are xored, and for FAIL the result is inverted, so two
            // statuses differing only in code get complementary hashes; an xor of 0 becomes -1.
            if (m_code == PluginStatusCode.FAIL)
                xorHashCodes = ~xorHashCodes;

            return xorHashCodes;
        }
        #endregion

        #endregion Public Properties

        #region Public Enums
        /// <summary>
        /// Failure is another name for FAIL.
        /// </summary>
        public enum PluginStatusCode { SUCCEED = 0, FAIL = 1, Failure = FAIL };
        #endregion Public Enums

        #region Private fields

        private PluginStatusCode m_code;
        private string m_msg;
        private string m_fileName;

        #endregion
    }
}
