namespace cJkBasicObject
{
    /// <summary>Kind of a project node (a floor's or a process's key), from the undefined up to the project package.</summary>
    public enum ProjKeyType
    {
        未定义 = 0,
        定额库 = 1,
        单位工程 = 10,
        建筑安装工程设备费 = 11,
        项目概要表 = 20,
        项目概要文件 = 21,
        项目包 = 30,
    }
}
