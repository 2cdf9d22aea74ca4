// Stand-in for the PathologicalGames (PoolManager) plug-in: nothing of it is called, the namespace satisfies the using lines.
namespace PathologicalGames
{
}
