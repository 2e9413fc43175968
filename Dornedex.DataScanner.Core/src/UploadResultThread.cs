namespace Dornedex.DataScanner.Core
{
	using System;
	using System.Collections;

	using Dornedex.DataScanner.Helper;
	using Dornedex.DataScanner.Type;
	using Dornedex.DataScanner.WebService;

	/// <summary>
	/// Delegate definition for upload progress events.
	/// </summary>
	public delegate void UploadProgressEventHandler(int succeededSoFar, int processedSoFar, int total);

	/// <summary>
	/// The class for uploading exam answers to the web server.
	/// </summary>
	public class UploadResultThread
	{
		private LogHelper log;
		private ListHelper documents;
		private Exams exam;
		private int cntSucceeded;
		private int examId;
		private bool verifyExamId;

		/// <summary>
		/// Hanlder Function defined
		/// </summary>
		public event UploadProgressEventHandler ProgressCallback;

		/// <summary>
		/// Initializes a new instance of UploadResultThread class.
		/// </summary>
		public UploadResultThread(ListHelper documents, Exams exam, LogHelper log, int examId, bool verifyExamId)
		{
			this.documents = documents;
			this.exam = exam;
			this.log = log;
			this.examId = examId;
			this.verifyExamId = verifyExamId;
		}

		/// <summary>
		/// Starts the uploading thread.
		/// </summary>
		public void Start()
		{
			AnswerSheet answerSheet;
			bool success;
			int cnt = 1;
			ArrayList logRow = new ArrayList();

			// Sheets are looked up by the string keys "1" to Count, so the list must be keyed by
			// consecutive numbers from one.
			while (cnt <= documents.Count)
			{
				answerSheet = (AnswerSheet) documents[cnt.ToString()];

				if (answerSheet.Approved)
				{
					try
					{
						// Set WS exam ID only if sheet not exempt
						if (!this.verifyExamId)
							answerSheet.ExamId = examId.ToString();
				
						success = this.exam.SetExamAnswers(answerSheet);
						if (success)
						{
							cntSucceeded++;
						}
						else
						{
							// A false result is turned into an exception so that it is logged the
							// same way as a thrown failure.
							throw new Exception(this.exam.ErrorMessage);
						}
					}
					catch (Exception ex)
					{
						try
						{
							// The row is reused for each failure, so it is emptied before it is
							// filled, even when writing the one before failed.
							logRow.Clear();
							logRow.Add(answerSheet.LocalStudentId);
							logRow.Add(ex.Message);
							this.log.Add(logRow);
						}
						catch
						{
						}
					}
					finally
					{
						// Update the count every sheet.
						if (ProgressCallback != null)
							ProgressCallback(this.cntSucceeded, cnt, this.documents.Count);
					}
				}

				cnt++;
			}
		}
	}
}
