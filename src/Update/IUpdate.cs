using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace InterviewUpdate
{
    /// <summary>
    /// 업데이트를 받을 프로그램 정보 (Account 가 구현한다)
    /// </summary>
    public interface IUpdate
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

        Image ApplicationIcon { get; }

        /// <summary>
        /// 업데이트 확인 창의 owner
        /// </summary>
        Window Context { get; }

        /// <summary>
        /// 업데이트 XML 위치 (http, https, file)
        /// </summary>
        Uri UpdateXmlLocation { get; }
    }
}
