namespace Tang {
    /// <summary>
    /// 当需要降数据缓存起来 需要继承此接口 并和ModuleName一起 注册到 SaveManager里
    /// 并自定义序列化和反序列化的方法。      
    /// </summary>
    public interface ISaveData {
        /// <summary>
        /// 调用该方法以降数据序列化 并缓存到文件里
        /// </summary>
        string Serialize ();
        /// <summary>
        /// 调用该方法以反序列化 关联到缓存的数据获取。
        /// </summary>
        /// <returns>The deserialize.</returns>
        /// <param name="data">Data.</param>
        ISaveData Deserialize (string data);
    }
}
