using System;
using System.Collections;
using System.Data;
using System.Web;


namespace CommonUtil.SyledorCache
{
	/// <summary>
	/// The class defines a wrapper of HttpContext.Application, used as an application-wide cache.
	/// </summary>
	public class SysCacheHandler
	{
		/// <summary>
		/// m_grade is stored but never read. Every operation goes to
		/// HttpContext.Current.Application.
		/// </summary>
		private CacheGrade m_grade;
		public string Information = string.Empty;


		/// <summary>
		/// 依现在的级别与名称，新建一个Cache对象
		/// </summary>
		/// <param name="cachegrade"></param>
		public SysCacheHandler(CacheGrade cachegrade)
		{
			m_grade =cachegrade;
		}

		/// <summary>
		/// 使用默认Cache，Application
		/// </summary>
		public SysCacheHandler()
		{
		}

		/// <summary>
		/// 入Cache缓存形式的功能函数
		/// </summary>
		/// <param name="cachename"></param>
		/// <param name="cachevalue"></param>
		/// <returns></returns>
		public bool Add(string cachename,string cachevalue)
		{
			return this.PushToCatch(cachename,cachevalue);
		}

		/// <summary>
		/// 入Cache缓存形式的功能函数
		/// </summary>
		/// <param name="cachename"></param>
		/// <param name="ht"></param>
		/// <returns></returns>
		public bool Add(string cachename,Hashtable ht)
		{
			return this.PushToCatch(cachename,ht);
		}
		/// <summary>
		/// 入Cache缓存形式的功能函数
		/// </summary>
		/// <param name="cachename">类型：DB_DBINFO,CTR_NAVIGROUP,CTR_RESULTLIST</param>
		/// <param name="itemcode"></param>
		/// <param name="o"></param>
		/// <returns></returns>
		public bool Add(string cachename,string itemcode,object o)
		{
			Hashtable ht;
			if(this.IsContains(cachename))
			{
				ht = this.GetHashCatch(cachename);
				// When the entry exists but is not a Hashtable, a new Hashtable with the item takes
				// its place. Requests adding to the same table take turns.
				if(ht!=null)
				{
					lock(ht.SyncRoot)
					{
						if(ht.Contains(itemcode))
						{//考虑到 插入的项目已存在，则直接返回
							return true;
						}

						ht.Add(itemcode,o);
					}
				}
				else
				{
					ht = new Hashtable();
					ht.Add(itemcode,o);
					return this.PushToCatch(cachename,ht);
				}
				return true;
			}
			else
			{
				Hashtable hst = new Hashtable();
				hst.Add(itemcode,o);
				this.PushToCatch(cachename,hst);
				return true;
			}
		}
		/// <summary>
		/// 入Cache缓存形式的功能函数
		/// </summary>
		/// <param name="cachename"></param>
		/// <param name="dt"></param>
		/// <returns></returns>
		public bool Add(string cachename,DataTable dt)
		{
			return this.PushToCatch(cachename,dt);
		}
			
		/// <summary>
		/// 缓存处理
		/// </summary>
		/// <param name="cachename"></param>
		/// <param name="o"></param>
		/// <returns></returns>
		public bool PushToCatch(string cachename,object o)
		{
			//考虑到数据格式存在变化，故出错时删除，然后重新设定
			try
			{
				// Lock and UnLock serialise writers across requests. If the assignment throws,
				// UnLock is skipped, and the catch only removes the entry.
				HttpContext.Current.Application.Lock();
				HttpContext.Current.Application[cachename] = o;
				HttpContext.Current.Application.UnLock();
				return true;
			}
			catch(Exception ex)
			{
				//根源在于数据格式不一致，考虑清理缓存
				this.Remove(cachename);

				this.Information = ex.Message;
				return false;
			}
		}
		/// <summary>
		/// 读HashTable对象
		/// </summary>
		/// <param name="cachename"></param>
		/// <returns></returns>
		public Hashtable GetHashCatch(string cachename)
		{
			// A value of another type gives null, the same as a missing entry.
			if(HttpContext.Current.Application[cachename] is Hashtable)
			{

				return (Hashtable)HttpContext.Current.Application[cachename];
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// 读DataTable对象
		/// </summary>
		/// <param name="cachename"></param>
		/// <returns></returns>
		public DataTable GetDataTableCatch(string cachename)
		{
			if( HttpContext.Current.Application[cachename] is DataTable )
			{
				return (DataTable) HttpContext.Current.Application[cachename];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 移除cache项
		/// </summary>
		/// <param name="cachename"></param>
		/// <returns></returns>
		public bool Remove(string cachename)
		{
			//获取本地Cache对象
			if (HttpContext.Current.Application[cachename]==null)
				return true;

			//cache remove 
			HttpContext.Current.Application.Lock();
			HttpContext.Current.Application.Remove(cachename);
			HttpContext.Current.Application.UnLock();
			return true;
		}

		/// <summary>
		/// 判断一个缓存是否存在
		/// </summary>
		/// <param name="cachename"></param>
		/// <returns></returns>
		public bool IsContains(string cachename)
		{
			if(HttpContext.Current.Application[cachename]==null)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
