// Stand-in for the Siaqodb object database: the transaction handle returned by Siaqodb.BeginTransaction().
namespace Sqo.Transactions
{
    public interface ITransaction
    {
        /// <summary>Applies the operations queued on this transaction.</summary>
        void Commit();
    }
}
