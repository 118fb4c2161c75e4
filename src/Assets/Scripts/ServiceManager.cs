/*
 * Tracks the ServiceBase components on one GameObject, reached through a lazily found static
 * instance. Components present at Awake are initialized one per frame by the coroutine that
 * Initialize starts, and services added later are initialized at once. Removal finds a service by
 * type, name or reference, unregisters it and destroys the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServiceManager : MonoBehaviour
{
	private List<ServiceBase> _services;
	private Dictionary<ServiceBase, string> _serviceNames = new Dictionary<ServiceBase, string>();

	private static ServiceManager _instance;
    public static ServiceManager instance
    {
        get
        {
            // The scene search repeats on every access while no ServiceManager exists.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<ServiceManager>();
            }

            return _instance;
        }
    }

	private void Awake()
	{
		_services = new List<ServiceBase>();
		_services.AddRange( gameObject.GetComponents<ServiceBase>() );
	}

	public Coroutine Initialize()
	{		
		return StartCoroutine( InitializeCoroutine() );
	}

	private IEnumerator InitializeCoroutine()
	{		
        foreach (ServiceBase service in _services)
        {
            // The yield comes before each call, so even the first service waits one frame.
            yield return null; // Delay one frame between service setups
            service.Initialize();
        }
	}

	public void AddService<T>(string name = null)
		where T : ServiceBase
	{
		T service = gameObject.AddComponent<T>();
		_services.Add( service );
		if(!string.IsNullOrEmpty( name ))
		{
			_serviceNames[service] = name;
		}
		else
		{
			_serviceNames[service] = typeof(T).Name;
		}
		service.Initialize();
	}
	
	public void RemoveService(ServiceBase service)
	{
		_services.Remove( service );
		// Dictionary.Remove throws on a null key, so this guard covers a Find that matched
		// nothing.
		if (service != null)
		{
			_serviceNames.Remove( service );
		}
		Destroy( service );
	}

	private string GetServiceName(ServiceBase service)
	{
		string serviceName;
		// Services collected in Awake have no registered name, so they fall back to their
		// GameObject's name.
		return _serviceNames.TryGetValue( service, out serviceName ) ? serviceName : service.name;
	}
	
	public void RemoveService<T>()
		where T:ServiceBase
	{
		ServiceBase service = _services.Find( x => x is T );
		RemoveService( service );
	}

	public void RemoveService(string name)
	{
		ServiceBase service = _services.Find( x => GetServiceName( x ) == name );
		RemoveService( service );
	}

	public void RemoveAllServices<T>()
		where T:ServiceBase
	{
		// The matches are copied first because RemoveService changes _services during the loop.
		List<ServiceBase> serviceList = _services.FindAll( x => x is T );
		foreach(ServiceBase service in serviceList)
		{
			RemoveService( service );
		}
	}
}
