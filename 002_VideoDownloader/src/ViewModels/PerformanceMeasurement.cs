/*
 * Times consecutive steps with one stopwatch and writes each step's milliseconds plus a running
 * total to a text file. Start begins timing, and each Measure closes one step and starts the next.
 * MeasureTotal must come last because it disposes the writer.
 */
using System.Diagnostics;
using System.IO;

namespace VideoDownloader.ViewModels
{
    public class PerformanceMeasurement
    {
        private StreamWriter _writer;
        private Stopwatch _stopwatch;
        private long _totalTime;

        public PerformanceMeasurement(string filename)
        {
            // Create empties an older file, so no tail of a longer run is left after the new text.
            var stream = new FileStream(filename, FileMode.Create);
            _writer = new StreamWriter(stream);
            _stopwatch = new Stopwatch();

            _totalTime = 0;
        }

        public void Start()
        {
            _stopwatch.Start();
        }

        /// <summary>
        /// For example, after 120 ms this writes "load : 120 ; total : 120", and a following 30 ms
        /// step writes "x : 30 ; total : 150".
        /// </summary>
        public void Measure(string line)
        {
            _stopwatch.Stop();

            _totalTime += _stopwatch.ElapsedMilliseconds;

            _writer.WriteLine(line + " : " + _stopwatch.ElapsedMilliseconds + " ; total : " + _totalTime);

            _stopwatch.Restart();
        }

        public void MeasureTotal()
        {
            _stopwatch.Stop();
            _totalTime += _stopwatch.ElapsedMilliseconds;
            _writer.WriteLine("total : " + _totalTime);
            _writer.Dispose();
        }
    }
}
