/// <summary>
/// Destructible object that, when killed, calls an empty Explode if items drop and otherwise
/// deactivates itself.
/// </summary>
public class DestructableWood : DestructableObject {
	private void Explode () {
	}

	public override void KillObject ( ushort killTime , bool dropItems ) {
		base.KillObject ( killTime , dropItems);
		if ( dropItems )
			Explode();
		else
			gameObject.SetActive ( false );
	}
}
