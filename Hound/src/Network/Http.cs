using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Hound.Network
{
	/// <summary>
	/// HTTP communication class.
	/// 
	/// For example
	/// 
	///	Http http = new Http( / * Set true if asynchronous * / );
	///
	/// http.Post( "HTTP://www.example.com", new KeyValuePair<string, string>[]{
	///		new KeyValuePair<string, string>( "key",	"value" ),
	///		new KeyValuePair<string, string>( "key2",	"value2" ),
	///		new KeyValuePair<string, string>( "key3",	"value3" ),
	///		new KeyValuePair<string, string>( "key4",	"value4" ),
	///});
	///
	/// if( ! http.Async )
	///		http.Update();
	///
	///http.Succeeded += ( sender, e ) =>
	///{
	///		//	Success
	///		Console.WriteLine( e.Text );
	///};
	///
	///
	///http.Failed += ( sender, e ) =>
	///{
	///		//	Failed
	///};
	///
	/// </summary>
	public class Http
	{
		public enum State
		{
			None	= 0,
			Ready			,
			Connect			,
			Success			,
			Failed			,
		};

		public event EventHandler<HttpEventArgs>	Succeeded;
		public event EventHandler<HttpEventArgs>	Failed;
		private const int ReadBufferSize = 1024;
		private byte[] readBuffer = new byte[ReadBufferSize];
		private MemoryStream readStream;
		private HttpWebRequest request;
		private int totalReadSize;
		private byte[] postData;
		private State state;
		private string method;
		private byte[] source;
		private string url;
		private Timer timeoutTimer;
		private object timeoutSync = new object();

		/// <summary>
		/// This is indicates whether to communicate asynchronously.
		/// </summary>
		public bool Async
		{
			get { return async; }
			private set { async = value; }
		}

		private bool async = false;

		/// <summary>
		/// Event notification status
		/// </summary>
		public State Notify
		{
			get { return notify; }
			private set { notify = value; }
		}
		private State notify = State.None;

		/// <summary>
		/// Since the communication is connected, returns true.
		/// </summary>
		public bool Connected
		{
			get{ return state != State.None; }
		}

		/// <summary>
		/// Response timeout(msec).
		/// </summary>
		public int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}
		private int timeout = 0;
		
		/// <summary>
		/// Constructor. Async = false.
		/// </summary>
		public Http()
		{
			this.Reset();
			this.Async = false;
		}

		/// <summary>
		/// Constructor.
		///
		/// [Parameter]
		/// async : If true, it operates in asynchronous.
		///			If false, you must call Update method.
		/// </summary>
		public Http( bool async )
		{
			this.Reset();
			this.Async = async;
		}

		/// <summary>
		/// Return to the initial state of the class.
		/// </summary>
		public void Reset()
		{
			ClearRequest( this.request );
			this.request = null;
			this.state = State.None;
			this.Notify = State.None;
			this.Succeeded = null;
			this.Failed = null;
		}

		/// <summary>
		/// Cancel the HTTP communication.
		/// </summary>
		public void Abort()
		{
			if( this.request != null )
			{
				this.request.Abort();
			}
		}

		/// <summary>
		/// In asynchronous, If you want to execute the callback function on the same thread,
		/// Please call the Join method.
		/// 
		/// ex) A game in the update thread stream.
		///
		/// ex) Network wait state(NETWORK_WAIT:BOOL type flag) in the game，
		///		NETWORK_WAIT = false;
		///		http.Succeeded += ( sender, e ) => { NETWORK_WAIT = true; };
		///		http.Failed += ( sender, e ) => { NETWORK_WAIT = true; };
		///		while( NETWORK_WAIT == false )
		///		{
		///			http.Join();
		///		}
		///
		/// </summary>
		public void Join()
		{

			// Loops until a callback has run, since SuccessAction and FailedAction set state back
			// to None. In async mode Update returns at once, so this loop only waits for the
			// background callbacks.
			while( this.state != State.None )
			{
				this.Update();
				Thread.Sleep( 10 );
			}
		}

		/// <summary>
		/// Refresh
		///	Please clocking if you want to HTTP communication in synchronous.
		/// </summary>
		public void Update()
		{
			// In async mode the callbacks run on background threads, and polling would start or
			// complete the request a second time.
			if( this.Async )
				return;
			
			switch( this.state )
			{
			case State.None:	this.Notify = State.None; break;
			// Ready means a request is queued but not started. The first poll sends it, and later
			// polls see Connect and do nothing until a callback sets Success or Failed.
			case State.Ready:	if( this.method == "GET" ) GetRequest(url); else PostRequest(url); break;
			case State.Success:	SuccessAction();break;
			case State.Failed:	FailedAction();break;
			}
		}

		/// <summary>
		/// Get request.
		/// </summary>
		/// <param name="url">URL.</param>
		public void Get( string url )
		{
			// Only one request can be in flight at a time; the object must finish its callback
			// before it is reused.
			if( this.state != State.None )
				throw new Exception( "Is connecting." );
			
			this.method = "GET";
			this.url = url;
			this.state = State.Ready;
			// Sync mode only queues the request here, and it is sent by the next Update. Async
			// mode sends it at once.
			this.Notify = State.Ready;
			if( this.Async )
				GetRequest(url);
		}

		/// <summary>
		/// Post request.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="parameter">parameter.</param>
		public void Post( string url, byte[] parameter )
		{
			if( this.state != State.None )
				throw new Exception( "Is connecting." );

			this.method = "POST";
			this.url = url;
			this.state = State.Ready;
			this.Notify = State.Ready;
			
			// Kept until PostRequest reads it for ContentLength and RequestStreamCallBack writes
			// it. ClearRequest sets it back to null.
			postData = parameter;
			if( this.Async )
				PostRequest(url);
		}
		
		/// <summary>
		/// Post request.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="parameter">parameter.</param>
		public void Post( string url, string parameter )
		{
			this.Post( url, Encoding.UTF8.GetBytes(parameter) );
		}
		
		/// <summary>
		/// Post request.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="parameter">parameter.</param>
		public void Post( string url, KeyValuePair<string, string>[] parameters )
		{
			string postString = "";
			foreach ( KeyValuePair< string, string > parameter in parameters )
			{
				// Keys and values are URL encoded before joining, and a trailing '&'
				// is always left. For example, a=1 and b=2 give "a=1&b=2&".
				postString += string.Format( "{0}={1}&",
					Uri.EscapeDataString( parameter.Key ?? "" ),
					Uri.EscapeDataString( parameter.Value ?? "" )
				);
			}
			this.Post( url, postString );	
		}

		/// <summary>
		/// Post request.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="parameter">parameter.</param>
		public void Post(string url, IDictionary<string, object> parameters)
		{
			// The JSON body is still sent with the form-urlencoded content type set in
			// PostRequest.
			string postData = MiniJSON.Json.Serialize( parameters );
			this.Post (url, postData );
		}
		
		/// <summary>
		/// get method.
		/// </summary>
		/// <param name="url">URL.</param>
		private void GetRequest(string url)
		{
			this.Notify = State.Connect;
			try {
				this.state = State.Connect;
				request = (HttpWebRequest)WebRequest.Create(url);
				// The timer is armed before the response is requested, so a connection that never
				// answers is still aborted.
				if( Timeout > 0 ) 	TimeoutSetting();
				request.BeginGetResponse(new AsyncCallback(ResponseCallBack), request);
			}catch(Exception ex){
				Console.WriteLine( ex );
				ClearRequest(request);
				request = null;
				StateFailed();
			}
			
		}
		
		/// <summary>
		/// post method.
		/// </summary>
		/// <param name="url">URL.</param>
		private void PostRequest(string url)
		{
			this.Notify = State.Connect;
			
			try {
				this.state = State.Connect;
				request = (HttpWebRequest)WebRequest.Create(url);
				
				//	http header
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
			
				request.ContentLength = postData.Length;
				
				if( Timeout > 0 )	TimeoutSetting();
					request.BeginGetRequestStream(new AsyncCallback(RequestStreamCallBack), request);
			}catch(Exception){
				ClearRequest(request);
				request = null;	
				StateFailed();
			}
		}
		
		private void RequestStreamCallBack(IAsyncResult ar)
		{
			// The request comes from AsyncState rather than the field, because ClearRequest or
			// Reset may set the field to null in the meantime.
			var request = (HttpWebRequest)ar.AsyncState;

			try {
				using ( Stream stream = request.EndGetRequestStream(ar) ) {
					stream.Write(postData, 0,postData.Length);
					request.BeginGetResponse(new AsyncCallback(ResponseCallBack), request);
				}
			}catch(Exception){
				ClearRequest(request);
				this.request = null;
				StateFailed();
			}
		}
		
		private void ResponseCallBack(IAsyncResult ar)
		{
			var request = (HttpWebRequest)ar.AsyncState;

			try{
				var response = (HttpWebResponse)request.EndGetResponse(ar);
				readStream = new MemoryStream();
				var streamResponce = response.GetResponseStream();
				// The body is read in chunks of ReadBufferSize (1024) bytes, and each finished
				// read starts the next one.
				streamResponce.BeginRead(readBuffer, 0, ReadBufferSize, new AsyncCallback(ReadCallBack), request);
			}catch(Exception){
				ClearRequest(request);
				this.request = null;
				StateFailed();
			}
		}
		
		private void ReadCallBack(IAsyncResult ar)
		{
			// Each chunk restarts the timeout, so Timeout limits the gap between chunks, not the
			// length of the whole download.
			TimeoutRefresh();
			var request = (HttpWebRequest)ar.AsyncState;
			
		   	try {
		        var response = request.GetResponse();
		        var streamResponce = response.GetResponseStream();
		        
		        int readSize = streamResponce.EndRead(ar);
		        // A read of zero bytes means the end of the stream. Only then is the buffered body
		        // copied into source and success signalled.
		        if(readSize > 0) {
					totalReadSize += readSize;
		            readStream.Write(readBuffer, 0, readSize);
		        }
		        
		        if(readSize > 0) {
					streamResponce.BeginRead(readBuffer, 0, ReadBufferSize, new AsyncCallback(ReadCallBack), request);
					return;
		        }
				
				streamResponce.Close();
				// The bytes are copied out before ClearRequest disposes readStream.
				source = readStream.ToArray();
				ClearRequest(request);
				this.request = null;
				StateSuccess();
			}catch(Exception){
				ClearRequest(request);
				this.request = null;
				StateFailed();
			}
		}
		
		/*
		 * HTTP communication class has a variance on the task during the processing.
		 * (Because the third-party is common)
		 * 
		 * ・when no timeout is set. If you call the WebReqest and HttpWebResponse Abort method.
		 * It is waiting for error in processing, because not crash the application.
		 * 
		 * ・if you call "GetResponseStream( )" that WebRequest instance was destroyed,
		 * access to native stream that has been released. It might crash your application.
		 */
		/// <summary>
		/// Communication clear method and memory releasing.
		/// </summary>
		/// <param name="request">WebRequest.</param>
		private void ClearRequest(WebRequest request)
		{
			//	Abort Reqest.
			if( request != null )
			{
				//	An error occurs in the callback.
				try {		request.Abort();} catch{}
			}
			TimeoutClear();
			try{
				if(readStream != null){
					readStream.Close();
					readStream.Dispose();
					readStream = null;
					totalReadSize = 0;
				}
			}catch{}
			
			postData = null;
		}

		/// <summary>
		/// Communication state transition success.
		/// </summary>
		private void StateSuccess()
		{
			// In sync mode the result is stored for the next Update to deliver on the polling
			// thread. In async mode the handler runs right away on the callback thread.
			if( ! this.Async )
				this.state = State.Success;
			else
				SuccessAction();
		}
		
		/// <summary>
		/// Communication state transition failure.
		/// </summary>
		private void StateFailed()
		{
			if( ! this.Async )
				this.state = State.Failed;
			else
				FailedAction();
		}
		
		/// <summary>
		/// success method.
		/// </summary>
		private void SuccessAction()
		{
			this.Notify = State.Success;
			// State is reset before the handler runs, so the handler may start a new Get or Post
			// without hitting the "Is connecting." check.
			this.state = State.None;
			
			if( this.Succeeded != null )
			{
				HttpEventArgs e = new HttpEventArgs();
				e.Source = source;
				this.Succeeded( this, e );
			}
			source = null;
		}
		
		/// <summary>
		/// fail method.
		/// </summary>
		private void FailedAction()
		{
			this.Notify = State.Failed;
			this.state = State.None;
			
			if( this.Failed != null )
			{
				HttpEventArgs e = new HttpEventArgs();
				this.Failed( this, e );
			}
			source = null;
		}
		
		/// <summary>
		/// Setting the timeout process.
		/// </summary>
		private void TimeoutSetting()
		{
			lock( timeoutSync )
			{
				if( timeoutTimer != null )
					timeoutTimer.Dispose();
				
				// The timer fires once, since a period of -1 disables repeating. Aborting the
				// request makes the pending callback throw, and that leads to StateFailed.
				System.Threading.Timer timer = null;
				timer = new System.Threading.Timer ( (state) => {
					lock( timeoutSync )
					{
						if( timeoutTimer != timer )
							return;
						try{
							if( request != null )		request.Abort();
						}catch{}
						// The timer is disposed under the same lock as TimeoutRefresh and
						// TimeoutClear, so those never call Change or Dispose on a timer that is
						// already gone.
						timeoutTimer.Dispose();
						timeoutTimer = (null);
					}
				}  , null, this.Timeout, -1 );
				timeoutTimer = timer;
			}
		}
		
		/// <summary>
		/// Timeout set to refresh.
		/// </summary>
		private void TimeoutRefresh()
		{
			lock( timeoutSync )
			{
				if( timeoutTimer != null )
					timeoutTimer.Change( this.Timeout, -1 );
			}
		}
		
		/// <summary>
		/// Destruction of the timeout process.
		/// </summary>
		private void TimeoutClear()
		{
			lock( timeoutSync )
			{
				if( timeoutTimer != null )
				{
					timeoutTimer.Dispose();
					timeoutTimer = null;
				}
			}
		}
		
		/// <summary>
		/// Calls to this method are compiled in only when the HTTPLOG symbol is defined.
		/// </summary>
		[Conditional("HTTPLOG")]
		private static void Log( string log )
		{
			Console.WriteLine( log );
		}

	}
	
	/// <summary>
	/// HTTPEvent's Argument.
	/// </summary>
	public class HttpEventArgs : EventArgs
	{
		public byte[] Source;
		public string Text
		{
			get
			{
				// A failed request carries no body, so Text is null then.
				if( Source == null )
					return null;
				return Encoding.UTF8.GetString(Source);
			}
		}
	}
}
