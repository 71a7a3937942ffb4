/*
 * Wraps an ETCancellationToken in a battle component so a running deployment can be stopped. The
 * token is created on awake. Cancel both fires the token and disposes the component, after which
 * IsCancellationRequested reports true.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗中取消Deployer部署
    /// </summary>
    public class BattleCancellationTokenSource : BattleComponent
    {
        /// <summary>
        /// 是否请求取消
        /// </summary>
        public bool IsCancellationRequested
        {
            get
            {
                // A null token means Cancel or dispose has already run, so it counts as cancelled.
                if (this.Token == null)
                {
                    return true;
                }

                return this.Token.IsCancel();
            }
        }

        public ETCancellationToken Token { get; set; }

        protected override void OnAwake()
        {
            this.Token = ETCancellationToken.Create(true);
        }

        /// <summary>
        /// 主动取消
        /// </summary>
        public void Cancel()
        {
            this.DoCancel();
        }

        private void DoCancel()
        {
            this.Token?.Cancel();
            // The token is cleared before Dispose so that OnDisposed does not dispose a token that
            // was just cancelled.
            this.Token = null;

            this.Dispose();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();

            this.Token?.Dispose();
            this.Token = null;
        }

    }

}
