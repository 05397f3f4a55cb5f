using UnityEngine;

namespace Assets
{
    /// <summary>
    /// 用于通过AssetBundleManager加载文件or直接加载文件,以及卸载相应Assets的接口.
    /// </summary>
    public interface ITTLoader
    {
        /// <summary>
        /// 调用此方法释放对象
        /// </summary>
        void UnLoad(bool isDeep);

        /// <summary>
        /// 异步加载
        /// </summary>
        /// <param name="fileName">file name.</param>
        void LoadAsync(string fileName);

        /// <summary>
        /// 同步加载
        /// </summary>
        /// <param name="fileName">file name.</param>
        /// <returns>return the resource,<see cref="UnityEngine.Object"/></returns>
        Object Load(string fileName);
    }
}
