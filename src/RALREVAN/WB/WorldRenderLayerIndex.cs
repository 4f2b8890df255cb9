namespace RALREVAN.WB
{
    /// <summary>
    /// The render layers of the world's own cameras that menus are pushed onto. FarUI is the UI drawn
    /// over the blurred world, the layer the other world menus take as RenderLayer.AboveBlur.
    /// </summary>
    public enum WorldRenderLayerIndex
    {
        FarUI = (int)RenderLayer.AboveBlur,
    }
}
