/*
 * Parses raw bytes and hands the outcome to an OperationManager.ParseCallBack.
 */
namespace DorsaLor.Common
{
    public interface IOperationManager
    {
        void Parse(byte[] rawData, OperationManager.ParseCallBack callBack);
    }
}
