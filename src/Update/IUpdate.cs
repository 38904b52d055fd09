using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace InterviewUpdate
{
    /// <summary>
    /// 업데이트 확인에 필요한 정보. WPF 형식이 없어서 WPF 없는 곳(테스트)에서도 구현할 수 있다.
    /// </summary>
    public interface IUpdateInfo
    {
        /// <summary>
        /// 사용자에게 보이는 프로그램 이름
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// 업데이트 XML 의 update/@appId 와 맞춰 보는 값
        /// </summary>
        string ApplicationID { get; }

        /// <summary>
        /// 현재 버전을 읽을 어셈블리
        /// </summary>
        Assembly ApplicationAssembly { get; }

        /// <summary>
        /// 업데이트 XML 위치 (http, https, file)
        /// </summary>
        Uri UpdateXmlLocation { get; }
    }

    /// <summary>
    /// 업데이트를 받을 프로그램 (Account 가 구현한다)
    /// </summary>
    public interface IUpdate : IUpdateInfo
    {
        Image ApplicationIcon { get; }

        /// <summary>
        /// 업데이트 확인 창의 owner
        /// </summary>
        Window Context { get; }
    }
}
