/*
 * Writes a video search report to a stream asynchronously, reporting numeric progress.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Telvonex.Reporting.Reports
{
    public interface ISearchReportService
    {
        Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress);
    }
}
