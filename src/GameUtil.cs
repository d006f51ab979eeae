using UnityEngine;
using LitJson;
