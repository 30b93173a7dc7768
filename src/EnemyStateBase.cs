/// <summary>
/// Base of EnemyController's states: each state keeps the controller it was made for.
/// </summary>
public abstract class EnemyStateBase : IEnemyState
{
    protected EnemyController controller;

    public EnemyStateBase(EnemyController controller)
    {
        this.controller = controller;
    }

    public abstract void Enter();
    public abstract void Update();
    public abstract void Exit();
}
