// Stand-in for UnityEngine.ParticleSystem: a component the game only switches on and off through its GameObject.
namespace UnityEngine {

public sealed class ParticleSystem : Component {
}

}
