using System;
using System.Collections.Generic;
using System.IO;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator.CodeFileCreator
{
  /// <summary>
  /// Implements the interface ICodeFileCreator.
  /// </summary>
  class CodeFileCreator : torneTec.FlexRayMM.AbstractGenerator.Interfaces.ICodeFileCreator
  {
    #region Private fields

    /// <summary>
    /// Holds every file handed out by InstantiateCodeFile until DeleteCodeFile removes it;
    /// FlushCode writes them in insertion order.
    /// </summary>
    private IList<CodeFile> m_CodeFiles;
    private SendMessage m_SendMessage;

    #endregion

    #region constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public CodeFileCreator(SendMessage sendMessage)
    { 
      m_SendMessage = sendMessage;
      m_CodeFiles = new List<CodeFile>();
    }

    #endregion
    
    #region Public methods

    /// <summary>
    /// Returns a ICodeFile object.
    /// </summary>
    /// <param name="fileType">the file type</param>
    /// <param name="fileName">the name of the file, including the whole relative path</param>
    /// <returns>returns an instance of a ICodeFile object</returns>
    public ICodeFile InstantiateCodeFile(EFileType fileType, string fileName)
    {
      // Each new file is registered before it is returned, so it is written on the next flush even
      // if the caller drops it.
      CodeFile codeFile = new CodeFile(fileType, fileName, this.m_SendMessage);      
      this.m_CodeFiles.Add(codeFile);
      return codeFile;
    }
    
    /// <summary>
    /// Delete an open ICodeFile from this FileCreator
    /// </summary>
    /// <param name="codeFile">csode file to delete from this file creator</param>
    public void DeleteCodeFile(ICodeFile codeFile)
    {
      // The cast throws InvalidCastException for an ICodeFile not of type CodeFile; a file not in
      // the list is ignored.
      m_CodeFiles.Remove((CodeFile)codeFile);
    }

        /// <summary>
        /// Stops at the first failing file: earlier files are already written and later ones are
        /// not. Each listed exception is reported through the message callback, then replaced by
        /// IncompletedCodeGenerationException, so the original exception is not passed on. Other
        /// exception types propagate unchanged.
        /// </summary>
        public void FlushCode(bool createBackupFile)
        {
            try
            {
                foreach (CodeFile codeFile in m_CodeFiles)
                    codeFile.FlushCode(createBackupFile);
            }

            #region catch

            catch (IOException ioException)
            {
                this.m_SendMessage(MessageIDList.EFAILED_GENERATE_CODE_IO_EXCEPTION, MessagePriority.Error, this, new string[] { ioException.Message });
                throw new IncompletedCodeGenerationException();
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                this.m_SendMessage(MessageIDList.EFAILED_GENERATE_CODE_IO_EXCEPTION, MessagePriority.Error, this, new string[] { unauthorizedAccessException.Message });
                throw new IncompletedCodeGenerationException();
            }
            catch (ArgumentException argumentException)
            {
                this.m_SendMessage(MessageIDList.EFAILED_GENERATE_CODE_IO_EXCEPTION, MessagePriority.Error, this, new string[] { argumentException.Message });
                throw new IncompletedCodeGenerationException();
            }
            catch (NotSupportedException notSupportedException)
            {
                this.m_SendMessage(MessageIDList.EFAILED_GENERATE_CODE_IO_EXCEPTION, MessagePriority.Error, this, new string[] { notSupportedException.Message });
                throw new IncompletedCodeGenerationException();
            }
            catch (ObjectDisposedException objectDisposedException)
            {
                this.m_SendMessage(MessageIDList.EFAILED_GENERATE_CODE_IO_EXCEPTION, MessagePriority.Error, this, new string[] { objectDisposedException.Message });
                throw new IncompletedCodeGenerationException();
            }

            #endregion
        }

        /// <summary>
        /// This method is called when all ICodeSegments are filled with code.
        /// </summary>
        public void FlushCode()
        {
            // Flushes without backup files.
            FlushCode(false);
        }

    #endregion
  }
}
