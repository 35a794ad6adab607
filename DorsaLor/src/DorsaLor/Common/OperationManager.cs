/*
 * Queues raw byte payloads for JSON parsing and works them off in limited batches, spreading the
 * cost across frames. Parse only enqueues a ParseOperation. Update drains that queue through
 * CheckOperations, capped by m_OperationsPerFrame, so callbacks run later, on the thread that
 * calls Update. Each operation kind needs a queue in m_Operations and a budget in
 * m_OperationsPerFrame, both keyed by the enum's int value.
 */
using System.Collections.Generic;
using SimpleJSONExt;

namespace DorsaLor.Common
{
    public class OperationManager : IOperationManager
    {
        private const int PARSE_OPERATIONS_PER_FRAME = 5;
        /// <summary>
        /// Inside this class, Operation names the nested enum, so the base class is written fully
        /// qualified.
        /// </summary>
        private readonly Dictionary<int, ConcurrentQueue<DorsaLor.Common.Operation>> m_Operations = new ConcurrentDictionary<int, ConcurrentQueue<DorsaLor.Common.Operation>>();
        private readonly Dictionary<int, int> m_OperationsPerFrame = new Dictionary<int, int>{
            {(int)Operation.Parse, PARSE_OPERATIONS_PER_FRAME}
        };

        public OperationManager()
        {
            // CheckOperations logs and skips any kind that has no queue here.
            m_Operations.Add((int)Operation.Parse, new ConcurrentQueue<DorsaLor.Common.Operation>());
        }

        public enum Operation
        {
            Parse
        }

        public delegate void ParseCallBack(JSONNode result);

        public void Parse(byte[] rawData, ParseCallBack callBack)
        {
            m_Operations[(int) Operation.Parse].Enqueue(new ParseOperation(rawData, callBack));
        }

        private void CheckOperations(Operation type)
        {
            try
            {
                var iType = (int)type;
                if (!m_Operations.ContainsKey(iType))
                {
                    UnityEngine.Debug.LogErrorFormat("CheckOperations: operations null key => " + type.ToString());
                    return;
                }
                var operations = m_Operations[iType];
                var currentOperation = 0;
                if (!m_OperationsPerFrame.ContainsKey(iType))
                {
                    UnityEngine.Debug.LogErrorFormat("CheckOperations: operations type null key => " + type.ToString());
                    return;
                }
                int operationPerFrame = m_OperationsPerFrame[iType];
                // Whatever exceeds the budget stays queued for the next Update.
                while (currentOperation <= operationPerFrame && operations.Count > 0)
                {
                    currentOperation++;
                    var operation = operations.Dequeue();
                    // Returning here ends this batch, and the remaining entries stay queued.
                    if (operation == null)
                    {
                        UnityEngine.Debug.LogErrorFormat("CheckOperations: operation null");
                        return;
                    }
                    switch (type)
                    {
                        case Operation.Parse:
                            var parsOperation = operation as ParseOperation;
                            if (parsOperation == null)
                            {
                                UnityEngine.Debug.LogErrorFormat("CheckOperations: parsOperation null");
                                return;
                            }
                            parsOperation.Parse();
                            break;
                        default:
                            // The catch below logs this instead of letting it escape Update.
                            throw new System.ArgumentOutOfRangeException("type", type, "no handler for operation " + type.ToString());
                    }
                }
            }
            catch (System.Exception error)
            {
                // A decode or callback that throws ends the batch. That operation was already
                // dequeued and is not retried.
                UnityEngine.Debug.LogError("CheckOperations: exception => " + error.StackTrace);
            }
        }

        public void Update(float delta)
        {
            // Only the Parse queue is serviced on each update.
            CheckOperations(Operation.Parse);
        }
    }
}
