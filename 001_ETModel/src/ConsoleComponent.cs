using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ETModel
{
    public class ConsoleComponent : Component
    {
        public ReplContext Context;
        public ReplOptions Options;
        
        public CancellationTokenSource CancellationTokenSource;
        
        public string Prompt = "";

        /// <summary>
        /// Runs until the end of input or the process ends. The token is never cancelled here.
        /// </summary>
        public async ETVoid Start()
        {
            Console.InputEncoding = Encoding.UTF8;
            Console.OutputEncoding = Encoding.UTF8;
            this.CancellationTokenSource = new CancellationTokenSource();

            while (true)
            {
                try
                {
                    // Reading on a worker task keeps a blocking ReadLine off the calling context.
                    // At end of input (stdin closed), ReadLine returns null and reading stops.
                    string line = await Task.Factory.StartNew(() =>
                    {
                        Console.Write(this.Prompt + ">");
                        return Console.In.ReadLine();
                    }, this.CancellationTokenSource.Token);
                    if (line == null)
                    {
                        break;
                    }

                    await this.Context.Run(this.Options, line);
                }
                catch (Exception e)
                {
                    this.Context.Print(this.Options.Writer, e);
                }
            }
        }

        /// <summary>
        /// Context is disposed after base cleanup, and the references are then cleared.
        /// </summary>
        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.Context?.Dispose();
            this.Context = null;
            this.Options = null;
        }
    }
}
