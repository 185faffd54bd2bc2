using UnityEngine;
using UnityEngine.Networking;

// The stick of a controller for the phones: on the host it follows the controller's extension, its length included;
// NetworkTransform sends where it is, and its size goes along.
public class scr_networkedExtension : scr_networkedFollow
{
	protected override void LateUpdate()
	{
		base.LateUpdate();

		if (follow != null)
			transform.localScale = follow.lossyScale;
	}

	public override bool OnSerialize(NetworkWriter writer, bool initialState)
	{
		base.OnSerialize(writer, initialState);
		writer.Write(transform.localScale);
		return true;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
		Vector3 scale = reader.ReadVector3();

		if (!isServer)
			transform.localScale = scale;
	}
}
