/*
 * Copies every message from Unity's console into text files while also passing it to Debug.
 * EnableLogging creates the single instance, which subscribes to Application.logMessageReceived. A
 * later call only switches the directory and starts a new file. Because the copy comes from that
 * callback, messages logged directly through Debug also reach the file. DisableLogging needs a
 * prior EnableLogging, since it disposes the instance without checking for null.
 */
using UnityEngine;
using System;
using System.IO;

namespace core {
	public class Logger {
		private Logger(string logDirectory) {
			Application.logMessageReceived += OnConsoleOutput;
			SetDirectory(logDirectory);
		}

		public void Dispose() {
			Application.logMessageReceived -= OnConsoleOutput;
		}

		void SetDirectory(string logDirectory) {
			if (!Directory.Exists(logDirectory)) {
				Directory.CreateDirectory(logDirectory);
			}
			this.logDirectory = logDirectory;

			CreateNewLogFile();
		}

		void CreateNewLogFile() {
			DateTime now = DateTime.Now;
			// Files from the same day are told apart by the time-of-day ticks in the name.
			logFilePath = Path.Combine(logDirectory, string.Format("{0}_{1}_{2}_{3}.txt",
				now.Year, now.Month, now.Day, now.TimeOfDay.Ticks));
		}
		
		void LogMessage(string message) {
			Debug.Log(message);
		}

		void WarningMessage(string message) {
			Debug.LogWarning(message);
		}

		void ErrorMessage(string message) {
			Debug.LogError(message);
		}

		void OnConsoleOutput(string message, string stackTrace, LogType logType) {
			// The file is opened and closed for each message, so each message is written to disk
			// as it arrives.
			using (StreamWriter w = File.AppendText(logFilePath)) {
				w.Write("[{0}, {1}]", logType.ToString(), Time.realtimeSinceStartup.ToString("0000000.00"));
				w.WriteLine(message);

				// Stack traces are written only for errors, asserts and exceptions.
				if (logType != LogType.Log && logType != LogType.Warning &&
					!string.IsNullOrEmpty(stackTrace)) {
					w.WriteLine(stackTrace);
				}
			}

			logWriteCount++;
			// The count is checked after incrementing, so a file receives 5001 messages before a
			// new file name is chosen.
			if (logWriteCount > logWriteCountMax_c) {
				CreateNewLogFile();
				logWriteCount = 0;
			}
		}

		string logFilePath;
		string logDirectory;

		int logWriteCount;
		const int logWriteCountMax_c = 5000;
		
		static Logger Instance;

		public static void EnableLogging(string logDirectory) {
			if (Instance == null) {
				Instance = new Logger(logDirectory);
				return;
			}

			Instance.SetDirectory(logDirectory);
		}

		public static void DisableLogging() {
			Instance.Dispose();
			Instance = null;
		}

		public static void Log(string message) {
			if (Instance != null) {
				Instance.LogMessage(message);
			}
			else {
				Debug.Log(message);
			}
		}

		public static void Warning(string message) {
			if (Instance != null) {
				Instance.WarningMessage(message);
			}
			else {
				Debug.LogWarning(message);
			}
		}

		public static void Error(string message) {
			if (Instance != null) {
				Instance.ErrorMessage(message);
			}
			else {
				Debug.LogError(message);
			}
		}
	}
}
