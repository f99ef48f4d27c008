/*
 * Writes formatted log lines to a file through one StreamWriter, which Pause closes and Resume
 * reopens. Init must come first: it records the path and creates or truncates the file. Resume
 * reopens that same path in append mode, so lines written before a pause are kept. Every I/O error
 * is swallowed, so if opening fails the writer stays null and Log drops messages silently.
 */
using System;
using System.IO;

namespace LanteFen.Services
{
    public class GameLogService : IGameLogService
    {
        private string filePath;
        private StreamWriter writer;

        public GameLogService()
        {

        }

        public void Init(string filePath) {

            this.filePath = filePath;

            // When a writer is already open, a second Init only changes the stored path, and the
            // new path is used at the next Resume after a Pause.
            if (this.writer == null) {
                try
                {
                    FileStream fs = new FileStream(filePath, FileMode.Create);
                    this.writer = new StreamWriter(fs);
                    this.writer.AutoFlush = true;
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        public void Resume() {
            if (this.writer == null)
            {
                try
                {
                    FileStream fs = new FileStream(filePath, FileMode.Append);
                    this.writer = new StreamWriter(fs);
                    this.writer.AutoFlush = true;
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        public void Pause() {
            if (this.writer != null) {
                try{
                    this.writer.Flush();
                    this.writer.Close();
                }
                catch (Exception)
                {
                    // ignore
                }
                // Cleared even when Flush or Close threw, so the next Resume opens a fresh writer.
                this.writer = null;
            }
        }


        public void Log(string message, params object[] args)
        {
            if (this.writer != null) {
                try
                {
                    this.writer.WriteLine(String.Format(message, args));
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

    }
}
