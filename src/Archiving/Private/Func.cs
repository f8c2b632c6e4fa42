/*
 * Declares a one-argument generic delegate, contravariant in its input and covariant in its
 * result.
 */
namespace Siemens.Automation.Archiving.Private
{
    public delegate TResult Func<in T, out TResult>(T arg);
}
