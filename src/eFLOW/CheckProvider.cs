/*
 * SoftCheck turns a field error into a warning the operator can override. It records each failing
 * field, keyed by field name and page order in the batch, in a static list shared by all calls,
 * then shows ErrorMessage and returns the error code. Once the same value has been rejected three
 * times it returns 0. A changed value replaces the entry and restarts the count, and a zero error
 * code passes.
 */
using TiS.Core.eFlowAPI;
using System.Collections.Generic;
using System;

namespace eFLOW
{
    public class CheckProvider
    {
        private static Eflow m_eflow = new Eflow();

        public static string ErrorMessage { 
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }


        private static string _errorMessage = string.Empty;
        public static List<TestField> softChecker = new List<TestField>();
        public static int SoftCheck(ITisClientServicesModule oCSM, ITisFieldData oFieldData, int errorCode)
        {
            Eflow.SetLastValidatedFieldStatus(oFieldData, true);
            int pageNumber = oFieldData.ParentPage.OrderInBatch;
            string fieldName = oFieldData.Name;
            string contentValue = oFieldData.Contents;

            TestField item = new TestField(errorCode,pageNumber, fieldName,contentValue,1);
         
            // The error code is not part of the key, so a different error on an unchanged value
            // keeps the old count.
            TestField found = softChecker.Find(tf => tf.CurrentFieldName.Equals(item.CurrentFieldName) && tf.CurrentPageNumber.Equals(item.CurrentPageNumber));
            if (found == null)
            {
                if (item.ErrorCode.Equals(0))
                {
                    ErrorMessage = string.Empty;
                    return 0;
                }
                softChecker.Add(item);
            }
            else
            {
                // A changed value replaces the entry, so the counter restarts and the warning is
                // shown again; a changed value with no error drops the entry and passes.
                if (contentValue != found.LastFieldValue)
                {
                    softChecker.Remove(found);
                    if (item.ErrorCode.Equals(0))
                    {
                        ErrorMessage = string.Empty;
                        return 0;
                    }
                    softChecker.Add(item);
                }
                else
                {
                    // Trace: the first failure stores Counter 1, the next two same-value calls
                    // raise it to 2 and 3, each returning errorCode, and the fourth returns 0.
                    if (item.ErrorCode.Equals(0) || found.Counter >= 3)
                    {
                        return 0;
                    }
                    found.Counter += 1;
                }
            }
            // The message shown is whatever ErrorMessage holds here; SoftCheck itself only ever
            // clears it.
            m_eflow.ShowMessage(oCSM, oFieldData, ErrorMessage, 1);
           
            return errorCode;
        }
    }
}
