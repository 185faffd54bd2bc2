// Where a puppet can be attached on another puppet. A flag set: a puppet may attach to several
// kinds of point (PuppetData.attachesTo), an attachment point is of one kind.
[System.Flags]
public enum AttachmentType
{
	NONE = 0,
	VEHICLE = 1,
	BACK = 2,
	HAND = 4,
	HAT = 8,
	FACE = 16,
	LOWER_FACE = 32,
	MAKE_UP = 64,
	TORCH_HACK = 128
}
