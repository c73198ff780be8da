using System.Data.SqlClient;
using System.Windows.Forms;
using cJkBasicObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace evroLio
{
    /// <summary>
    /// 有效层
    /// </summary>
    public partial class cValidFloor : cJkBasicObject.cBasicFloor
    {
      
    }
}
