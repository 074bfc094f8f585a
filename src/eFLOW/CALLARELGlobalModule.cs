using System;
using TiS.Core.eFlowAPI;

namespace eFLOW
{
	/// <summary>
	/// Summary description for CALLARELGlobalModule.
	/// </summary>
	public class CALLARELGlobalModule
	{
		public CALLARELGlobalModule()
		{ }

      /// <summary>
      /// Writes the source, stack trace and message as one fatal-error log line under the CALLAREL
      /// source.
      /// </summary>
      public static void LogError(Exception ErrorObject, TisClientServicesModule CSM, string src, string fnc)
      {
         CSM.Logger.RequestMessageLog(src + "(" + fnc + "): Error (source:" + ErrorObject.Source + ";dll:" + ErrorObject.StackTrace + ") - " + ErrorObject.Message + "." + Environment.NewLine, "CALLAREL", TisCALLARELMessageType.FatalError, 0, 0);
      }

      /// <summary>
      /// Prida exceptnuti do exceptnuti strance
      /// </summary>
      /// <param name="FieldData"></param>
      /// <param name="FieldDataException"></param>
      /// <returns></returns>
      public static bool DefineFieldDataException(ITisFieldData FieldData, string FieldDataException)
      {
         //Prida exceptnuti do seznamu tagu dane stranky
         //vraci zda byla metoda provedena
         Int16 i = (Int16)FieldData.NumberOfSpecialTags;
         // A tag already present is not added again, so the method returns false and the tag count
         // stays the same.
         if (IsFieldDataExceptionDefined(FieldData, FieldDataException)) return false;
         // The count grows by one before the write, so the new tag goes to the old last index;
         // e.g. with 2 tags the new one is stored at index 2.
         FieldData.NumberOfSpecialTags = i + 1;
         FieldData.set_SpecialTags(i, FieldDataException);
         return true;
      }

      /// <summary>
      /// Je-ly exceptnuti jiz definovano
      /// </summary>
      /// <param name="FieldData"></param>
      /// <param name="FieldDataException"></param>
      /// <returns></returns>
      public static bool IsFieldDataExceptionDefined(ITisFieldData FieldData, string FieldDataException)
      {
         //Vraci zda je hodnota v tagu exceptn definov.
         Int32 i = FieldData.NumberOfSpecialTags;
         for (Int16 j = 0; j < i; j++)
            if (FieldData.get_SpecialTags(j) == FieldDataException) return true;

         return false;
      }

      /// <summary>
      /// Deletes every file that the mask (a folder and a file name with wildcards) matches; any
      /// failure during the delete is swallowed and reported as false.
      /// </summary>
      public static bool SafeDeleteFiles(string inFileMask)
      {
         try
         {
            string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(inFileMask));
            foreach (string file in System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(inFileMask)))
               System.IO.File.Delete(file);
            return true;
         }
         catch { return false; }
      }
	}
}
