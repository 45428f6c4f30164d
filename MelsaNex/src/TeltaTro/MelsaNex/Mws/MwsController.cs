using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Mws
{
   using TeltaTro.MelsaNex.Interop;

   public class MwsController : IMwsController
   {

      /// <summary>
      /// The reader is created at once and given this controller, so the file name is fixed for the
      /// life of the object.
      /// </summary>
      public MwsController(string fileName) 
      {
         m_fileName = fileName;
         m_mwsWorkSpaceReader = new MwsWorkSpaceReader(fileName, this);
      }
      //------------------------------------------------------------------------
      // Read the Mws file and run the generated MapBasic commands
      // return true
      // on encountering an invalid file this method
      // sets the MapBasic error with the reader's error message
      //------------------------------------------------------------------------
      public bool readMwsFileName()
      {
         // Commands run one after another in generated order, and null entries are skipped; a
         // failed read runs no commands.
         if (m_mwsWorkSpaceReader.ReadMwsFileName() == true)
         {
            List<string> list = new List<string>(m_mwsWorkSpaceReader.GenerateMapbasic());
            for (int i = 0; i < list.Count; i++)
            {
               if (list[i] != null)
               {
                  InteropUtility.RunMapBasicCommand(list[i]);
               }
            }
         }
         else
         {
            // On an invalid file the reader's message becomes a MapBasic error, yet the method
            // still returns true, so callers must check the error state rather than the return
            // value.
            InteropUtility.SetMIMBError((short)e_error.E_FC, 1368, m_mwsWorkSpaceReader.ErrorMessage);
         }
         return true;
      }

      private string m_fileName;
      private MwsWorkSpaceReader m_mwsWorkSpaceReader;
   }
}
