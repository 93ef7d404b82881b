/// <summary>
/// Collects pieces of the shape mapped from its goal type, up to a given count.
/// </summary>
public class SessionGoalSimpleCollect : SessionGoalCollect {
	public SessionGoalSimpleCollect( SessionGoalManager.SessionGoalType type, SessionBoard board, int count ) : base( count, board ) {
		this.type = type;
		this.collectShapeType = SessionGoal.GetGoalShape(type);
	}
}
