// Stand-in for the Facebook SDK's result types (Facebook.Unity.IResult, ILoginResult, IGraphResult).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
	/// <summary>
	/// Unlike the SDK's IResult, there is no RawResult or ErrorDictionary.
	/// </summary>
	public interface IResult {
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult {
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult {
		Texture2D Texture { get; }
	}

	internal class FacebookResult : ILoginResult, IGraphResult {
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public AccessToken AccessToken { get; set; }
		public Texture2D Texture { get; set; }
	}
}
