namespace RennoTro
{
    /// <summary>
    /// Which axes a collision plane spans and which way its front faces: XY is a plane of
    /// constant z, YZ one of constant x; the plain name faces the positive axis (+Z, +X), the N
    /// name the negative one (-Z, -X).
    /// </summary>
    public enum ECollisionPlaneDir
    {
        ECollisionPlaneDir_XY,
        ECollisionPlaneDir_NXY,
        ECollisionPlaneDir_YZ,
        ECollisionPlaneDir_NYZ,
    }
}
