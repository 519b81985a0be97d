using System;
using System.IO.Pipes;
using System.Text;
using MelneNo;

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
                var buffer = new byte[255];     
                // A single read of at most 255 bytes, so longer messages arrive cut off.
                int bytesRead = pipeServer.Read(buffer, 0, 255);
                var Message = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                // Fires on the pool thread; with no handler attached this throws and is swallowed,
                // and the server stops listening. Else this pipe closes and the next one listens.
                PipeMessage(Message);
                pipeServer.Close();
                Listen(_pipeName);
             }
        catch { }
        }
    }
}
