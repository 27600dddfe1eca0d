// Stand-in for the setup engine library's install results (Siemens.Automation.Setup.Sia.Engine.Exec.Result),
// written from their callers in this program.
namespace Siemens.Automation.Setup.Sia.Engine.Exec.Result
{
    public enum ResultCodeType
    {
        Success,
        BATCH_INTERNAL_ERROR
    }

    public interface IInstallResult
    {
        ResultCodeType ResultCode { get; }
        bool SetupSucceeded { get; }
    }

    public class InstallResultClass : IInstallResult
    {
        private readonly string m_name;

        public InstallResultClass(string name, ResultCodeType resultCode)
        {
            m_name = name;
            ResultCode = resultCode;
        }

        public ResultCodeType ResultCode { get; private set; }

        public bool SetupSucceeded
        {
            get { return ResultCode == ResultCodeType.Success; }
        }

        public override string ToString()
        {
            return string.Format("Unit '{0}' returned {1}", m_name, ResultCode);
        }
    }
}
