// Stand-in for the EasyObjectPool plug-in: nothing of it is called, the namespace satisfies the using lines.
namespace EasyObjectPool
{
}
