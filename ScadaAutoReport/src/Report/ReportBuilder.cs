namespace Scada.Report
{
    /// <summary>
    /// The base class of report builders. A builder class has a constructor that accepts the
    /// report context.
    /// <para>Базовый класс построителей отчётов.</para>
    /// </summary>
    public abstract class ReportBuilder
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected ReportBuilder(IReportContext reportContext)
        {
            ReportContext = reportContext ?? throw new ArgumentNullException(nameof(reportContext));
        }


        /// <summary>
        /// Gets the report context.
        /// </summary>
        public IReportContext ReportContext { get; }


        /// <summary>
        /// Generates the report into the stream.
        /// </summary>
        public abstract void Generate(ReportArgs args, Stream outStream);
    }
}
