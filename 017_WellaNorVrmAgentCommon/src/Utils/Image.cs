/*
 * Applies a WIM image to a drive by running ImageX. ApplyWimImage has CreateImageXCommand build
 * the command line and write it to a temporary file. It then reads that file back as one line and
 * runs it from the system directory under the configured WIM timeout. A zero exit code returns
 * true, a nonzero exit code throws ImagingException, and a failed launch returns false.
 */
using System;
using System.IO;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Configuration;

namespace WellaNor.Vrm.Agent.Common.Utils
{
	public class Image
	{
		/// <summary>Creates the image X command.</summary>
		/// <param name="targetDrive">The target drive.</param>
		/// <param name="ImagePath">The image path.</param>
		/// <param name="ImageName">Name of the image.</param>
		/// <param name="ImageIndex">Index of the image.</param>
		/// <param name="ScriptName">Name of the script.</param>
		public static bool CreateImageXCommand(DiskDriveLetter targetDrive, string ImagePath, string ImageName, string ImageIndex, out string ScriptName)
		{
			// e.g. imagex.exe /apply V:\win08.wim\2008x64 2 D:
			string path = String.Format("{0}:", targetDrive.ToString());
			// The leading backslash joins path and name. For example, ImagePath "V:\win08.wim",
			// name "2008x64", index "2" and drive D give: ImageX.Exe /Apply "V:\win08.wim\2008x64"
			// "2" D:
			if (!ImageName.StartsWith("\\"))
				ImageName = "\\" + ImageName;
			string CommandText = String.Format("ImageX.Exe /Apply \"{0}{1}\" \"{2}\" {3}", StripQuotes(ImagePath), StripQuotes(ImageName), StripQuotes(ImageIndex), path);

			// ScriptName is assigned before the write is attempted, so the caller gets the
			// temporary file's path even when false is returned.
			ScriptName = Path.GetTempFileName();
			try
			{
				StreamWriter sw = new StreamWriter(ScriptName);
				sw.WriteLine(CommandText);
				sw.Close();
			}
			catch
			{
				// Any exception while writing the script is reported only as a false return.
				return false;
			}
			return true;
		}

		/// <summary>Removes double quotes so a value cannot break out of its quoted argument.</summary>
		private static string StripQuotes(string value)
		{
			// A null value stays null, which String.Format renders as empty text.
			return value == null ? null : value.Replace("\"", string.Empty);
		}

		public static bool ApplyWimImage(DiskDriveLetter targetDrive, string ImagePath, string ImageName, string ImageIndex)
		{

			#region Format the Imagename and path

			String path = String.Format("{0}:", targetDrive.ToString());
			if (!ImageName.StartsWith("\\"))
				ImageName = "\\" + ImageName;

			#endregion

			Logs.WriteInfo(string.Format("[ApplyImage] - Deploying the image {0}{1} Index[{2}]", ImagePath, ImageName, ImageIndex));

			string fileName;
			CreateImageXCommand(targetDrive, ImagePath, ImageName, ImageIndex, out fileName);


			String CommandText = File.ReadAllText(fileName);
			// WriteLine appended a newline, which is removed here so the whole file content runs
			// as one command line.
			CommandText = CommandText.Replace(Environment.NewLine, string.Empty);
			Logs.WriteInfo("Executing ImageX Command : " + CommandText);



			int exitCode;
			String errorText;
			DateTime startTime = DateTime.Now;
			
			if (SystemUtils.RunConsoleApp(CommandText, "", Environment.SystemDirectory, CommonSettings.Timeouts.wimImageTimeout, out exitCode, out errorText))
			{
				if (exitCode == 0)
				{
					DateTime endTime = DateTime.Now;
					TimeSpan executionTime = endTime.Subtract(startTime);
					// Math.Round uses banker's rounding by default, so a 150-second run (2.5
					// minutes) is logged as 2 mins.
					Logs.WriteInfo("[ApplyImage] - Image deployed successfully in " + Math.Round(executionTime.TotalMinutes, 0) + " mins");
					return true;
				}
				else
				{
					var error = "[ApplyImage] - An error occured deploying the image. Please make sure VM has sufficient disk space available. Details: " + errorText;
					Logs.WriteError(error);
					// A nonzero exit code throws instead of returning false, so callers must
					// handle both outcomes.
					throw new ImagingException(error);
				}
				
			}
			else
			{
				#region Error Logging
				Logs.WriteError("[ApplyImage] - Unable to execute " + CommandText);

				Logs.WriteError(errorText);

				#endregion
			}
			return false;
		}
	}
}
