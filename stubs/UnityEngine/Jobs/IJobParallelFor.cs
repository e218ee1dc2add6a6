// Stand-in for the engine's Unity.Jobs.IJobParallelFor: a job run once for each index.
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }
}
