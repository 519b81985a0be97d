using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace MelneNo
{
    class PipeServer  {
        private string _pipeName;

        public event DelegateMessage PipeMessage;

        public void Listen(string PipeName)
        {
            try
            {
                _pipeName = PipeName;
                // One instance only, inbound bytes, async so the wait does not block the caller.
                var serverPipe = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                serverPipe.BeginWaitForConnection(WaitForConnectionCallBack, serverPipe);
            }
            catch (Exception) { }
        }

        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            try
            {               
                var pipeServer = (NamedPipeServerStream)iar.AsyncState;
                pipeServer.EndWaitForConnection(iar);                   
                var buffer = new MemoryStream();     
                // Reads until the client closes its end, so a message of any length arrives whole.
                pipeServer.CopyTo(buffer);
                var Message = Encoding.UTF8.GetString(buffer.ToArray());
                // Fires on the pool thread; with no handler attached this throws and is swallowed.
                PipeMessage(Message);
             }
        catch { }
            finally
            {
                // Whether the read and the handler worked or not, this pipe closes and the next one listens.
                ((NamedPipeServerStream)iar.AsyncState).Close();
                Listen(_pipeName);
            }
        }
    }
}
