/*
 * Index_1 passes one less to the base, so 1 becomes 0.
 */
namespace RALREVAN
{
  public class Index_0 : Index_0or1 { public Index_0(int index_0) : base(index_0) { } }
  public class Index_1 : Index_0or1 { public Index_1(int index_1) : base(index_1 - 1) { } }
}
