/*
 * An entity used as a scene root that holds at most one component per type through AddSingleton.
 * Components that implement ISerializeToEntity are also tracked in the components list.
 */
namespace ETModel
{
    /// <summary>
    /// 场景
    /// </summary>
    public sealed class Scene : Entity
    {
		/// <summary>
		/// 场景名
		/// </summary>
        public string Name { get; set; }

        public Scene()
        {
        }

        public Scene(long id) : base(id)
        {
        }

	    /// <summary>
	    /// 单例组件
	    /// </summary>
	    public K AddSingleton<K>() where K : Component, new()
        {
	        var type = typeof(K);

	        // If a component of type K already exists it is returned as is, and nothing new is
	        // created.
	        if (this.componentDict.ContainsKey(type))
	        {
		        return (K)this.componentDict[type];
	        }
	        
	        // The new component gets this scene as its parent and is taken from the pool only when
	        // the scene itself came from the pool.
	        K k = ComponentFactory.CreateWithParent<K>(this, this.IsFromPool);
	        this.componentDict.Add(type, k);

	        // Only ISerializeToEntity components also go into components; the others are kept in
	        // componentDict alone.
	        if (k is ISerializeToEntity)
	        {
		        this.components.Add(k);
	        }

	        return k;
        }

	    /// <summary>
	    /// 单例组件
	    /// </summary>
	    /// <typeparam name="K">组件类型</typeparam>
	    /// <typeparam name="P1">构造参数1类型</typeparam>
	    public K AddSingleton<K, P1>(P1 p1) where K : Component, new()
	    {
		    var type = typeof(K);

		    if (this.componentDict.ContainsKey(type))
		    {
			    // An existing instance is returned unchanged, and p1 is not applied to it.
			    return (K) this.componentDict[type];
		    }

		    K k = ComponentFactory.CreateWithParent<K, P1>(this, p1, this.IsFromPool);
		    this.componentDict.Add(type, k);

		    if (k is ISerializeToEntity)
		    {
			    this.components.Add(k);
		    }

		    return k;
	    }
	}
}
