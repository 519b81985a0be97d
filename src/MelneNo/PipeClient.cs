using System;
using System.IO.Pipes;
using System.Text;

namespace MelneNo
{
    /// <summary>
    /// Sends one UTF-8 message per call over a fresh connection; Send waits for the write, and the
    /// callback thread closes the stream.
    /// </summary>
    class PipeClient
    {
        public bool Send(string SendStr, string PipeName, int TimeOut = 1000)
        {
            try
            {
                var clientPipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out, PipeOptions.Asynchronous);
                // Throws TimeoutException after TimeOut milliseconds when no server listens; then
                // no listener took the message and Send returns false.
                clientPipe.Connect(TimeOut);
                byte[] m = Encoding.UTF8.GetBytes(SendStr);
                return clientPipe.BeginWrite(m, 0, m.Length, AsyncSend, clientPipe).AsyncWaitHandle.WaitOne(TimeOut);
            }
            catch (TimeoutException ){}
            return false;
        }

        private void AsyncSend(IAsyncResult iar)
        {
            try
            {
                var pipeStream = (NamedPipeClientStream)iar.AsyncState;
                // The callback owns the stream and closes it once the write completes or fails.
                pipeStream.EndWrite(iar);
                pipeStream.Flush();
            }
            catch (Exception) { }
            finally { ((NamedPipeClientStream)iar.AsyncState).Dispose(); }
        }
    }
}
